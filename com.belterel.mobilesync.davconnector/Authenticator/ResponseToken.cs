/*
 * Login result from the authentication endpoint; ToString yields the bare token used in Bearer
 * headers.
 */
using System;

namespace com.belterel.mobilesync.davconnector.Authenticator
{
    public class ResponseToken
    {
        public string Token { get; set; }
        public int Role { get; set; }
        public DateTime Expiration { get; set; }

        public override string ToString()
        {
            return Token;
        }
    }
}
