/*
 * Caches one login token per API username for the whole process and fetches a new one from the
 * company service when the cached token is missing or close to expiry. Get is the entry point. It
 * looks the user up in the shared dictionary, drops an expiring entry, logs in through GetToken
 * and stores the result. CompanyServiceUrl must be set first, because its setter builds the shared
 * RestClient that both the login call and AuthWorker use.
 */
using com.belterel.mobilesync.configuration;
using Newtonsoft.Json;
using NLog;
using RestSharp;
using System;
using System.Collections.Concurrent;
using System.Net;

namespace com.belterel.mobilesync.davconnector.Authenticator
{
    public static class AuthManager
    {
        /// <summary>
        /// Keyed by Username and shared by every thread that asks for a token.
        /// </summary>
        private static ConcurrentDictionary<string, ResponseToken> _clients = new ConcurrentDictionary<string, ResponseToken>();

        public static string CompanyServiceUrl
        {
            get
            {
                return mCompanyServiceUrl;
            }

            set
            {
                mCompanyServiceUrl = value;

                // A null or empty value leaves the previous RestClient in place, but GetToken
                // still refuses to log in because it checks the URL string.
                if (!string.IsNullOrEmpty(mCompanyServiceUrl))
                {
                    RestClient = new RestClient(mCompanyServiceUrl);
                }
            }
        }

        public static RestClient RestClient { get; private set; }

        private static string mCompanyServiceUrl;

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public static ResponseToken Get(SyncAPIUser apiUser)
        {
            if (apiUser == null || string.IsNullOrEmpty(apiUser.Username))
            {
                throw new Exception("invalid syncApiUser");
            }
            //TokenObject
            ResponseToken TokenObject;
            if (_clients.TryGetValue(apiUser.Username, out TokenObject))
            {
                //Token expired? => get new one
                if (IsTokenExpired(TokenObject))
                {
                    // no out var singleton => remove old client
                    _clients.TryRemove(apiUser.Username, out TokenObject);
                } //no token expired => use current one
                else
                {
                    return TokenObject;
                }
            }
            //create new Token + Client/Store Token Object in Dict
            TokenObject = GetToken(TokenObject, apiUser);
            // If another thread stored a token for this user in the meantime, the lambda keeps
            // that stored token and returns it instead of the one just fetched.
            return _clients.AddOrUpdate(apiUser.Username, TokenObject, (user, existingToken) => existingToken);
        }
        private static bool IsTokenExpired(ResponseToken token)
        {
            if (token == null)
            {
                return true;
            }
            // Tokens count as expired 15 minutes early, so a token is not handed out in its last
            // 15 minutes. For example, an Expiration of 10:10 UTC checked at 10:00 UTC gives 10:10
            // <= 10:15, so a new login is made.
            return (token.Expiration <= DateTime.UtcNow.AddMinutes(15));
        }
        private static ResponseToken GetToken(ResponseToken currentToken, SyncAPIUser apiUser)
        {
            if (IsTokenExpired(currentToken))
            {
                if (string.IsNullOrEmpty(CompanyServiceUrl))
                {
                    throw new Exception("companyServiceUrl is empty");
                }
                var request = new RestRequest("authentication/login", Method.POST);
                request.AddHeader("Content-type", "application/json");
                request.RequestFormat = DataFormat.Json;
                // Null properties of the user are left out of the login body.
                string jsonBody = JsonConvert.SerializeObject(apiUser, Formatting.None,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });
                request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);
                var response = RestClient.Execute(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<ResponseToken>(response.Content);
                }
                else
                {
                    Logger.Error($"Authentication failed : {response.ErrorMessage} - {response.Content}");
                    // The failure details are only logged, and callers see a generic exception.
                    throw new Exception("unable to connect");
                }
            }
            return currentToken;
        }
        public static void ClearAll()
        {
            _clients.Clear();
        }
    }
}
