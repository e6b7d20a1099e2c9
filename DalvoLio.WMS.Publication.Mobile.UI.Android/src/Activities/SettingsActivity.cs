/*
 * Shows the preference screen defined in the settings XML resource and logs an analytics event
 * each time the screen is created.
 */
using Android.App;
using Android.OS;
using Android.Preferences;
using Microsoft.AppCenter.Analytics;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities
{
    [Activity(Label = "SettingsActivity")]
    public class SettingsActivity : PreferenceActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting Settings");
            base.OnCreate(savedInstanceState);
            AddPreferencesFromResource(Resource.Xml.settings);
        }
    }
}
