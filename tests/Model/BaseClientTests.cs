/*
 * Checks how a service client turns HTTP outcomes into HttpValuedResult values, using
 * FeatureEnvironmentRegionService against an HttpListener on loopback that answers one request.
 * CallServer listens on the port of ModelTestEnvironment.RefusedUrl, begins accepting, makes the
 * call, and returns the result together with the Authorization header it received. The
 * refused-connection test calls the same URL while nothing listens there.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DalvoLio.WMS.Publication.Mobile.Model.Networking;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The clients' calls against a loopback server that answers once with a given status and body.
    /// </summary>
    public class BaseClientTests
    {
        private static async Task<(HttpValuedResult<bool> Result, string Authorization)> CallServer(int status, string body)
        {
            // The refused URL's port is borrowed only while the listener lives; once it is
            // disposed, calls to that port are refused again.
            var port = new Uri(ModelTestEnvironment.RefusedUrl()).Port;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // Accepting starts before the call, so its single request is answered; the
                // continuation writes status and body, closes the response and hands back the
                // Authorization header.
                var answer = listener.GetContextAsync().ContinueWith(task =>
                {
                    var context = task.Result;
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return context.Request.Headers["Authorization"];
                });

                // The token passed here must come back as "Bearer the-token".
                var result = await new FeatureEnvironmentRegionService("the-token").IsFeatureApplicable($"http://127.0.0.1:{port}/publication", "Freizeit");
                // Awaiting the answer too makes sure the handler finished before the listener is
                // disposed.
                return (result, await answer);
            }
        }

        [Fact]
        public async Task SuccessGivesTheValueAndSendsTheBearerToken()
        {
            var (result, authorization) = await CallServer(200, "true");

            Assert.Equal((false, true, "Bearer the-token"), (result.HasError, result.Value, authorization));
        }

        /// <summary>
        /// Code 8 is expected to map to different constants under 401 and 400, and the lowercase
        /// "errorCode" is read too. A body with only FunctionalMessage gives that message and no
        /// code; a non-JSON 500 gives UnknownError.
        /// </summary>
        [Theory]
        [InlineData(401, "{\"ErrorCode\":8}", ErrorConstants.AuthenticationFailed, null)]
        [InlineData(400, "{\"errorCode\":8}", ErrorConstants.OverlappingAvailabilitiesWithinDay, null)]
        [InlineData(400, "{\"FunctionalMessage\":\"The week is closed\"}", null, "The week is closed")]
        [InlineData(500, "Internal error", ErrorConstants.UnknownError, null)]
        public async Task FailedStatusIsMappedToAnError(int status, string body, int? errorCode, string functionalMessage)
        {
            var (result, _) = await CallServer(status, body);

            Assert.Equal((errorCode, functionalMessage), (result.ErrorCode, result.FunctionalMessage));
        }

        [Fact]
        public async Task RefusedConnectionMeansHostNotReachable()
        {
            // Nothing listens on that URL, so the call fails to connect and gives
            // HostNotReachable.
            var result = await new FeatureEnvironmentRegionService("the-token").IsFeatureApplicable(ModelTestEnvironment.RefusedUrl(), "Freizeit");

            Assert.Equal(ErrorConstants.HostNotReachable, result.ErrorCode);
        }
    }
}
