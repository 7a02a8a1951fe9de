/*
 * Models a token response read with Newtonsoft.Json. The JsonProperty names map snake_case fields
 * onto the properties, and setting expires_in also records an absolute ExpireDate.
 */
using Newtonsoft.Json;
using System;

namespace com.belterel.models
{
    public class Token
    {
        public Token()
        {
        }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("token_type")]
        public string Type { get; set; }

        private int _expiresIn;

        [JsonProperty("expires_in")]
        public int ExpiresIn
        {
            get { return _expiresIn; }
            // Setting the lifetime stamps ExpireDate from the local clock at that moment. For
            // example, expires_in 3600 read at 10:00 yields 11:00.
            set
            {
                _expiresIn = value;
                SetExpireDate(value);
            }
        }

        /// <summary>
        /// The private setter keeps Newtonsoft from filling it on deserialization, so it comes only
        /// from ExpiresIn and stays DateTime.MinValue if expires_in is absent. Serialization still
        /// writes it under the name ExpireDate.
        /// </summary>
        public DateTime ExpireDate { get; private set; }

        private void SetExpireDate(int seconds)
        {
            // A negative count gives a past date, and AddSeconds throws
            // ArgumentOutOfRangeException if the result falls outside DateTime's range.
            ExpireDate = DateTime.Now.AddSeconds(seconds);
        }
    }
}
