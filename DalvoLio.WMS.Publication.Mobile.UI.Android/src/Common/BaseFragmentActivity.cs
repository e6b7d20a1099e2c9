/*
 * Base activity for screens bound to a BaseViewModel. OnCreate runs AppConfiguration.Setup, locks
 * portrait orientation, applies the app theme and replaces the SERIF typeface with a bundled font.
 * View model busy and error events are bound in OnStart and unbound in OnStop, so dialogs open
 * only while the activity is started, and ViewModel must be set before OnStart. OnRestart sends
 * the user to MainActivity and finishes this activity unless BackFromPreviousActivity is set. That
 * flag is set when OnActivityResult receives RequestCode, so a screen that opens another activity
 * and expects to come back must start it for a result with that code.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Content.PM;
using DalvoLio.WMS.Publication.Mobile.Model.Events;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Microsoft.AppCenter.Analytics;
using System;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Common
{
    [Activity]
    public class BaseFragmentActivity<T> : AppCompatActivity where T : BaseViewModel
    {
        bool _areEventsBound;
        /// <summary>
        /// OnActivityResult compares against this value to tell returns from child activities apart
        /// from other restarts.
        /// </summary>
        protected int RequestCode => 1111;

        public T ViewModel { get; protected set; }

        protected ProgressDialog ProgressDialog { get; set; }

        protected global::Android.App.AlertDialog AlertDialog { get; set; }

        /// <summary>
        /// Set by OnActivityResult and never cleared here, so once set every later restart keeps
        /// this activity open.
        /// </summary>
        protected bool BackFromPreviousActivity { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AppConfiguration.Setup(this, savedInstanceState);
            RequestedOrientation = ScreenOrientation.Portrait;
            // The true argument forces the style's attributes to override those already in the
            // theme.
            Theme.ApplyStyle(Resource.Style.DalvoLioAppTheme, true);
            TypeFaceHelper.OverrideTypeFace(Assets, "SERIF", "fonts/Montserrat-Regular.ttf");
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (ViewModel != null && !_areEventsBound)
            {
                ViewModel.IsBusyChanged += OnIsBusyChanged;
                ViewModel.CodedErrorOccurred += OnCodedErrorOccurred;
                ViewModel.MessagedErrorOccurred += OnMessagedErrorOccurred;
                _areEventsBound = true;
            }
        }

        /// <summary>
        /// Handlers are removed before base.OnStop, so no dialog is opened for events raised after
        /// the activity stops.
        /// </summary>
        protected override void OnStop()
        {
            if (ViewModel != null && _areEventsBound)
            {
                ViewModel.IsBusyChanged -= OnIsBusyChanged;
                ViewModel.CodedErrorOccurred -= OnCodedErrorOccurred;
                ViewModel.MessagedErrorOccurred -= OnMessagedErrorOccurred;
                _areEventsBound = false;
            }

            base.OnStop();
        }

        protected virtual void OnCodedErrorOccurred(object sender, CodedErrorEventArgs e)
        {
            if (e == null || IsFinishing) return;
            AlertDialog = AlertDialogHelper.GetErrorDialog(e.ErrorCode, this);
            AlertDialog.Show();
        }

        protected virtual void OnMessagedErrorOccurred(object sender, MessagedErrorEventArgs e)
        {
            if (e == null || IsFinishing) return;
            AlertDialog = AlertDialogHelper.GetAlertDialog(e.FunctionalMessage, this);
            AlertDialog.Show();
        }

        protected virtual void OnIsBusyChanged(object sender, EventArgs e)
        {
            HandleProgressDialog(Resource.String.BusyLoading);
        }

        protected void HandleProgressDialog(int messageResourceId)
        {
            if (IsFinishing) return;
            if (ViewModel.IsBusy)
            {
                ProgressDialog = ProgressDialog.Show(this, null, Resources.GetString(messageResourceId), true);
                return;
            }

            if (ProgressDialog != null && ProgressDialog.IsShowing)
            {
                ProgressDialog.Dismiss();
                ProgressDialog = null;
            }
        }

        protected void ShowToast(int messageResourceId, ToastLength toastLength)
        {
            if (IsFinishing) return;
            Toast.MakeText(this, Resources.GetString(messageResourceId), toastLength).Show();
        }

        /// <summary>
        /// Matches the EventHandler signature, so it can be attached directly to a click event. The
        /// FAQ address comes from the view model and is opened by whatever app handles the view
        /// intent.
        /// </summary>
        protected void NavigateToFaq(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Starting FAQ");
            var uri = global::Android.Net.Uri.Parse(ViewModel.FaqUrl);
            using (var intent = new Intent(Intent.ActionView, uri))
            {
                StartActivity(intent);
            }
        }

        protected void NavigateToMainActivity()
        {
            using (var intent = new Intent(this, typeof(MainActivity)))
            {
                // SetFlags replaces any flags already on the intent; SingleTop reuses MainActivity
                // when it is already at the top of the stack. Finish then removes this activity.
                intent.SetFlags(ActivityFlags.SingleTop);
                StartActivity(intent);
            }
            Finish();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            if (!BackFromPreviousActivity) NavigateToMainActivity();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ProgressDialog != null && ProgressDialog.IsShowing)
            {
                ProgressDialog.Dismiss();
                ProgressDialog = null;
            }

            if (AlertDialog != null && AlertDialog.IsShowing)
            {
                AlertDialog.Dismiss();
                AlertDialog = null;
            }
        }

        /// <summary>
        /// Any result code, including a cancel, sets the flag, as long as the request code matches.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestCode) BackFromPreviousActivity = true;
        }
    }
}
