/*
 * Launcher entry and the target for links on the listed schemes, hosts and paths. On each launch
 * it calls Invalidate on a new AndroidDeviceInfoService, then starts MainActivity. It passes on
 * the link data only when the launching intent has some. NoHistory removes it from the back stack
 * once the user has left it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Device;
using Uri = Android.Net.Uri;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities
{
    [Activity(Theme = "@style/dalvoLio.SplashTheme", MainLauncher = true, NoHistory = true)]
    [IntentFilter(
        new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        DataSchemes = new[] { "https", "com.dalvoliowfm.rrjobapp" },
        DataHosts = new[] { "app.scheduling.example", "app.athena.scheduling.example", "app.artemis.scheduling.example", "app.apollo.scheduling.example", "app.perseus.scheduling.example" },
        DataPaths = new[] { "/", "/leave-requests", "/schedule-overview", "/availability" },
        AutoVerify = true)]
    public class SplashScreenActivity : Activity
    {
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            new AndroidDeviceInfoService().Invalidate();

            using (var intent = new Intent(this, typeof(MainActivity)))
            {
                // A plain launcher start has no data, so MainActivity then gets an intent without
                // data rather than a null one.
                if (Intent?.Data != null)
                {
                    intent.SetData(Intent?.Data);
                }

                StartActivity(intent);
            }
        }
    }
}
