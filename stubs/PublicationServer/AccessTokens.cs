// Stand-in for the identity server's token issuing: JWT-shaped access tokens (header.payload.signature,
// base64url JSON, HMAC-SHA256 signed) carrying the claims the app reads.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PublicationServer
{
    /// <summary>
    /// Issues and checks the access tokens. The key is fixed, so tokens outlive a restart of the server
    /// as they would a restart of the real one.
    /// </summary>
    public static class AccessTokens
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("publication-server-stand-in-signing-key");

        public static string Issue(Store.Employee employee, string clientCode, string publicationUrl, TimeSpan lifetime)
        {
            var payload = new JsonObject
            {
                ["employee_id"] = employee.Id,
                ["shop_id"] = employee.ShopId,
                ["client_code"] = clientCode,
                ["publication_url"] = publicationUrl,
                ["subscriptions"] = new JsonArray(employee.Subscriptions.Select(s => (JsonNode)s).ToArray()),
                ["exp"] = DateTimeOffset.UtcNow.Add(lifetime).ToUnixTimeSeconds()
            };
            var unsigned = Encode("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + Encode(payload.ToJsonString());
            return unsigned + "." + Sign(unsigned);
        }

        /// <summary>
        /// Reads the bearer token of a request: the employee and shop it was issued for, or null when it
        /// is missing, forged or expired.
        /// </summary>
        public static (long EmployeeId, long ShopId)? Read(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return null;
            var parts = header.Substring(7).Trim().Split('.');
            if (parts.Length != 3 || !CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(Sign(parts[0] + "." + parts[1])), Encoding.ASCII.GetBytes(parts[2])))
                return null;
            try
            {
                using var payload = JsonDocument.Parse(Decode(parts[1]));
                var root = payload.RootElement;
                if (root.GetProperty("exp").GetInt64() <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                    return null;
                return (root.GetProperty("employee_id").GetInt64(), root.GetProperty("shop_id").GetInt64());
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is KeyNotFoundException || ex is InvalidOperationException)
            {
                return null;
            }
        }

        private static string Sign(string unsigned)
        {
            return Base64Url(HMACSHA256.HashData(Key, Encoding.ASCII.GetBytes(unsigned)));
        }

        private static string Encode(string json) => Base64Url(Encoding.UTF8.GetBytes(json));

        private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static string Decode(string part)
        {
            var base64 = part.Replace('-', '+').Replace('_', '/');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=')));
        }
    }
}
