using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DalvoLio.WMS.Publication.Mobile.Model;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using Xamarin.Auth;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Xunit;

// The phone's preferences, account store and the static Mapper are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    /// <summary>
    /// The app's start-up (Forms, its DependencyService implementations, the maps), done once,
    /// and the signed-in employee the view models read.
    /// </summary>
    internal static class ModelTestEnvironment
    {
        private static readonly Lazy<bool> Started = new Lazy<bool>(() =>
        {
            AppConfiguration.Setup(Android.App.Application.Context, null);
            return true;
        });

        public static void Start()
        {
            _ = Started.Value;
        }

        public static string CreateToken(string payloadJson)
        {
            var payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(payloadJson)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return "eyJhbGciOiJub25lIn0." + payload + ".c2lnbmF0dXJl";
        }

        /// <summary>
        /// Saves an account for employee 12 of shop 34 whose token is valid for an hour.
        /// </summary>
        public static void SignIn(string publicationUrl)
        {
            Start();
            var expiry = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
            var token = CreateToken($"{{\"employee_id\":12,\"shop_id\":34,\"publication_url\":\"{publicationUrl}\",\"exp\":{expiry}}}");
            new UserAccount { Account = new Account("", new Dictionary<string, string> { { "access_token", token } }) }.Save();
        }

        /// <summary>
        /// A loopback address on which nothing listens: connecting is refused.
        /// </summary>
        public static string RefusedUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}/publication";
        }
    }
}
