/*
 * Takes the browser redirect that ends a sign-in or sign-out and hands control back to
 * MainActivity, then closes itself. A redirect whose path starts with the logout path only
 * relaunches MainActivity. A redirect whose last path segment is in the deeplink whitelist is
 * forwarded as the intent's data. Any other redirect restores a deeplink kept in the shared
 * authenticator's state and passes the URL to that authenticator. NoHistory and the final Finish
 * keep this activity off the back stack.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Settings;
using Xamarin.Auth;
using Uri = Android.Net.Uri;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities
{
    [Activity(
        NoHistory = true,
        LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] { "com.dalvoliowfm.rrjobapp" },
        DataPath = "/")]
    #pragma warning disable CA1724
    public class AuthenticationCallbackActivity : Activity
    {
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Intent.Data != null)
            {
                // The Android Uri is converted to System.Uri so that PathAndQuery and Segments can
                // be used; the System.Uri constructor throws if the string is not an absolute URI.
                var url = new System.Uri(Intent.Data.ToString());
                using (var intent = new Intent(this, typeof(MainActivity)))
                #pragma warning restore CA1724
                {
                    // With SingleTop, a MainActivity already at the top of the task gets this
                    // intent through OnNewIntent instead of a second instance being created.
                    intent.SetFlags(ActivityFlags.SingleTop);

                    // Skip the logout page
                    if (!url.PathAndQuery.StartsWith("/oauth2logout"))
                    {
                        // If the location of the callback corresponds with one in the deeplink whitelist, go
                        // to the dashboard and add continueToPath
                        if (Constants.Deeplinks.Contains(url.Segments.Last()))
                        {
                            intent.SetData(Intent.Data);
                        }
                        else
                        {
                            if (AuthenticationState.Authenticator != null)
                            {
                                var state = AuthenticationState.Authenticator.State;
                                if (state != null && !string.IsNullOrWhiteSpace(state.RandomString))
                                {
                                    // The deeplink saved before sign-in is carried in the state's
                                    // RandomString; clearing it after use means it is replayed
                                    // only once.
                                    var deeplink = Uri.Parse(state.RandomString);
                                    intent.SetData(deeplink);
                                    state.RandomString = null;
                                }

                                // The callback URL goes to the shared authenticator, which is how
                                // the sign-in flow receives its result.
                                AuthenticationState.Authenticator.OnPageLoading(url);
                            }
                        }
                    }

                    StartActivity(intent);
                }
            }

            // Finish runs even when the intent carried no data, so an empty launch just closes
            // this activity.
            Finish();
        }
    }
}
