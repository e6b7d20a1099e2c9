using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication
{
    /// <summary>
    /// The claims of the access token, read from its middle (payload) part. A missing token,
    /// or one not in three parts, gives an empty payload.
    /// </summary>
    public class AccessTokenPayload
    {
        public AccessTokenPayload(string accessToken)
        {
            Subscriptions = new List<string>();

            var parts = accessToken?.Split('.');
            if (parts == null || parts.Length != 3)
                return;

            var payload = JObject.Parse(Encoding.UTF8.GetString(DecodeBase64Url(parts[1])));
            EmployeeId = (long?)payload["employee_id"];
            ShopId = (long?)payload["shop_id"];
            ClientCode = (string)payload["client_code"];
            PublicationUrl = (string)payload["publication_url"];
            var expiry = (long?)payload["exp"];
            if (expiry.HasValue)
                Expiry = DateTimeOffset.FromUnixTimeSeconds(expiry.Value).LocalDateTime;
            if (payload["subscriptions"] is JArray subscriptions)
                Subscriptions = subscriptions.Values<string>().ToList();
        }

        public long? EmployeeId { get; private set; }
        public long? ShopId { get; private set; }
        public string ClientCode { get; private set; }
        public string PublicationUrl { get; private set; }

        /// <summary>
        /// The local time at which the token expires.
        /// </summary>
        public DateTime? Expiry { get; private set; }

        public IList<string> Subscriptions { get; private set; }

        private static byte[] DecodeBase64Url(string value)
        {
            var base64 = value.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
