/*
 * Shared plumbing for the REST clients: each typed Perform call funnels into one string-level
 * SendAsync that attaches the bearer token, serializes a non-null body to JSON and reads the
 * response as text. On success the generic SendAsync deserializes that text; on failure
 * GetErrorResult maps the status and body to an error code or a functional message. Timeouts and
 * unreachable hosts are caught and mapped too, so callers check HasError. The HttpClient is static
 * and used by every client, while the token belongs to each instance and can be swapped with
 * SetAccessToken.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients
{
    /// <summary>
    /// Base of the REST clients: sends JSON with the access token as bearer token and turns every
    /// failure into an HttpResult instead of throwing.
    /// </summary>
    public abstract class BaseClient
    {
        /// <summary>
        /// One instance for all subclasses and instances, so connections are pooled rather than
        /// opened per client.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Read on each send, so a token replaced through SetAccessToken applies from the next
        /// request on.
        /// </summary>
        private string _accessToken;

        protected BaseClient(string accessToken)
        {
            _accessToken = accessToken;
        }

        public void SetAccessToken(string accessToken)
        {
            _accessToken = accessToken;
        }

        protected Task<HttpValuedResult<T>> PerformOAuth2GetCall<T>(string requestUrl)
        {
            return SendAsync<T>(HttpMethod.Get, requestUrl, null);
        }

        /// <summary>
        /// TIn only fixes the parameter type; the content is passed on as object and serialized by
        /// its runtime type.
        /// </summary>
        protected Task<HttpValuedResult<TOut>> PerformOAuth2PostCall<TIn, TOut>(string requestUrl, TIn content)
        {
            return SendAsync<TOut>(HttpMethod.Post, requestUrl, content);
        }

        /// <summary>
        /// Posts the content and reports only success or failure; a response body is ignored.
        /// </summary>
        protected async Task<HttpResult> PerformOAuth2PostCall<T>(string requestUrl, T content)
        {
            // Unlike the valued overloads, the body is never deserialized, so a 2xx answer that is
            // not JSON still counts as success.
            return await SendAsync(HttpMethod.Post, requestUrl, content);
        }

        protected Task<HttpValuedResult<TOut>> PerformOAuth2PutCall<TIn, TOut>(string requestUrl, TIn content)
        {
            return SendAsync<TOut>(HttpMethod.Put, requestUrl, content);
        }

        protected Task<HttpValuedResult<T>> PerformOAuth2DeleteCall<T>(string requestUrl)
        {
            return SendAsync<T>(HttpMethod.Delete, requestUrl, null);
        }

        private async Task<HttpValuedResult<T>> SendAsync<T>(HttpMethod method, string requestUrl, object content)
        {
            // Errors pass through without touching the body, so T is deserialized only on success.
            var result = await SendAsync(method, requestUrl, content);
            if (result.HasError)
                return new HttpValuedResult<T> { ErrorCode = result.ErrorCode, FunctionalMessage = result.FunctionalMessage };

            // An empty body is a valid answer and gives the default value.
            return new HttpValuedResult<T>
            {
                Value = string.IsNullOrWhiteSpace(result.Value) ? default(T) : JsonConvert.DeserializeObject<T>(result.Value)
            };
        }

        /// <summary>
        /// Sends the request and gives the response body, or the error the failure maps to.
        /// </summary>
        private async Task<HttpValuedResult<string>> SendAsync(HttpMethod method, string requestUrl, object content)
        {
            try
            {
                // Disposing the request also disposes the StringContent set on it.
                using (var request = new HttpRequestMessage(method, requestUrl))
                {
                    // Set on the message, not on Client's default headers, because Client is
                    // shared by instances that each carry their own token.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
                    // GET and DELETE pass null, as do the clock POSTs, which then go out without a
                    // body or content type.
                    if (content != null)
                        request.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");

                    // The rest of the method touches no UI state, so it may resume on any thread.
                    using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                    {
                        // Read before the status check because error responses carry the ErrorCode
                        // or FunctionalMessage that GetErrorResult parses.
                        var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        if (response.IsSuccessStatusCode)
                            return new HttpValuedResult<string> { Value = body };

                        return GetErrorResult(response.StatusCode, body);
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports its timeout, 100 seconds by default, as
                // TaskCanceledException.
                return new HttpValuedResult<string> { ErrorCode = ErrorConstants.OperationTimeout };
            }
            catch (HttpRequestException)
            {
                // Connection failures, such as a host that cannot be resolved or reached, surface
                // as HttpRequestException.
                return new HttpValuedResult<string> { ErrorCode = ErrorConstants.HostNotReachable };
            }
        }

        /// <summary>
        /// 401 and 403 mean the token is refused; otherwise the body's ErrorCode, then its
        /// FunctionalMessage, is passed on, and anything else is an unknown error.
        /// </summary>
        private static HttpValuedResult<string> GetErrorResult(HttpStatusCode statusCode, string body)
        {
            // Checked before the body, so a refused token maps to AuthenticationFailed whatever
            // the server wrote.
            if (statusCode == HttpStatusCode.Unauthorized || statusCode == HttpStatusCode.Forbidden)
                return new HttpValuedResult<string> { ErrorCode = ErrorConstants.AuthenticationFailed };

            JObject error = null;
            try
            {
                // A body that is empty, not JSON, or a JSON array or plain value leaves error null
                // and falls through to UnknownError.
                error = JToken.Parse(body) as JObject;
            }
            catch (JsonException)
            {
            }

            // Names match case-insensitively, so "errorCode" is found too; a code sent as the
            // string "42" is not an Integer token and is passed over.
            var errorCode = error?.GetValue("ErrorCode", StringComparison.OrdinalIgnoreCase);
            if (errorCode != null && errorCode.Type == JTokenType.Integer)
                return new HttpValuedResult<string> { ErrorCode = errorCode.Value<int>() };

            // A non-string value is turned into its text, e.g. 5 becomes "5".
            var functionalMessage = error?.GetValue("FunctionalMessage", StringComparison.OrdinalIgnoreCase)?.ToString();
            if (!string.IsNullOrWhiteSpace(functionalMessage))
                return new HttpValuedResult<string> { FunctionalMessage = functionalMessage };

            // Reached, e.g., for a 500 with an HTML body or a 404 with neither field.
            return new HttpValuedResult<string> { ErrorCode = ErrorConstants.UnknownError };
        }
    }
}
