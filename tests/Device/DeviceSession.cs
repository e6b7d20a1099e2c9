// The server project compiles the contract types too, so the tests reference it under the alias "server".
extern alias server;

using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using server::PublicationServer;
using Phone = global::Device.Phone;

namespace DalvoLio.WMS.Publication.Mobile.UI.Tests
{
    /// <summary>
    /// The stand-in server on a free loopback port and a fresh phone pointed at it, as the README starts
    /// them; by default signed in, so the dashboard is on the screen.
    /// </summary>
    internal sealed class DeviceSession : IAsyncDisposable
    {
        private readonly WebApplication _server;

        private DeviceSession(WebApplication server)
        {
            _server = server;
        }

        public Store Store => _server.Services.GetRequiredService<Store>();

        public string Url => _server.Urls.First();

        public Phone Phone { get; } = new Phone();

        /// <summary>The screen after the last command.</summary>
        public string Screen { get; private set; }

        /// <summary>Starts the server (after <paramref name="seed"/> changed its data) and the phone.</summary>
        public static async Task<DeviceSession> StartAsync(Action<Store> seed = null, bool signIn = true, params string[] prefs)
        {
            var session = new DeviceSession(PublicationServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" }));
            seed?.Invoke(session.Store);
            await session._server.StartAsync();
            session.Screen = session.Phone.Start(new[] { "RR.OverrideEnvironment=true", $"RR.IdentityEndpoint={session.Url}/identity/" }.Concat(prefs).ToArray());
            if (signIn)
            {
                session.Do("tap btn_signin");
            }
            return session;
        }

        /// <summary>Runs the commands one after the other and returns the last screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen = Phone.Execute(command);
            }
            return Screen;
        }

        /// <summary>Asserts that the parts appear in <paramref name="text"/> in this order.</summary>
        public static void AssertInOrder(string text, params string[] parts)
        {
            var at = 0;
            foreach (var part in parts)
            {
                var found = text.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, $"'{part}' missing after position {at} in:\n{text}");
                at = found + part.Length;
            }
        }

        public async ValueTask DisposeAsync()
        {
            await _server.StopAsync();
            await _server.DisposeAsync();
        }
    }
}
