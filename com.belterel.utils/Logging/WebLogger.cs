/*
 * Sends log records to a remote HTTP log service through RestSharp. It posts the message, app
 * name, criticality, exception origin, and company and user fields as request parameters. The
 * exception overload builds the message from the exception text, wrapping it with an error code
 * when one is given, and forwards to the string overload. Exceptions inside either method are
 * swallowed.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using RestSharp;

namespace com.belterel.utils.Logging
{
    public class WebLogger
    {
        const string Name = "baikalservice";
        const string Url = "http://weblog.example:8080/";

        public static void AddLog(string companyID, string companyName, string log, string user, string app, bool critical = false, Exception exception = null)
        {
            try
            {

                var client = new RestClient(Url);

                var request = new RestRequest("api/log", Method.POST);
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("message", log);
                request.AddParameter("app_name", app);
                request.AddParameter("critical", critical ? 1 : 0);




                if (exception != null)
                {
                    // TargetSite is null for an exception that was never thrown, so this lookup
                    // then throws and the catch drops the whole log.
                    request.AddParameter("class", exception.TargetSite.DeclaringType != null ? exception.TargetSite.DeclaringType.FullName : "unknown");
                    request.AddParameter("method", exception.TargetSite.Name);
                }
                else
                {
                    request.AddParameter("class", string.Empty);
                    request.AddParameter("method", string.Empty);
                }
                request.AddParameter("file", string.Empty);
                request.AddParameter("line", string.Empty);
                request.AddParameter("customer", companyName);
                request.AddParameter("contract_id", companyID);
                request.AddParameter("username", user);


                // The method returns before the request completes, and the response status is only
                // written to the console.
                client.ExecuteAsync(request, response => {
                    Console.WriteLine(response.StatusCode);

                });

            }
            catch
            { }
        }

        public static void AddLog(string companyID, string companyName, Exception ex, string user, string app, string errNr = "", bool critical = false)
        {
            try
            {
                // For example, errNr 42 makes the text start with "Error Code: 42" and include the
                // original exception as the inner exception.
                AddLog(companyID, companyName, string.IsNullOrWhiteSpace(errNr) ? ex.ToString() : new Exception(string.Format("Error Code: {0}", errNr), ex).ToString(), user, app, critical, ex);
            }
            catch
            { }
        }
    }
}
