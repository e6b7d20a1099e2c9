/*
 * Base fragment that ties a BaseViewModel's busy and error events to the screen. Busy changes open
 * or close a progress dialog, and coded or messaged errors open alert dialogs built by
 * AlertDialogHelper. Events are bound in OnCreate only if ViewModel is already set at that point,
 * so subclasses must assign it before calling base.OnCreate. OnDestroy closes any open dialogs and
 * unbinds the events.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using DalvoLio.WMS.Publication.Mobile.Model.Events;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using System;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Common
{
    [Activity]
    public class BaseFragment<T> : AndroidX.Fragment.App.Fragment where T : BaseViewModel
    {
        /// <summary>
        /// Guards against subscribing twice and against unsubscribing handlers that were never
        /// added.
        /// </summary>
        bool _areEventsBound;

        protected T ViewModel { get; set; }

        protected ProgressDialog ProgressDialog { get; set; }

        protected AlertDialog AlertDialog { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Binding happens before base.OnCreate; a ViewModel set later is never bound here.
            if (ViewModel != null && !_areEventsBound)
            {
                ViewModel.IsBusyChanged += OnIsBusyChanged;
                ViewModel.CodedErrorOccurred += OnCodedErrorOccurred;
                ViewModel.MessagedErrorOccurred += OnMessagedErrorOccurred;
                _areEventsBound = true;
            }

            base.OnCreate(savedInstanceState);
        }

        protected virtual void OnCodedErrorOccurred(object sender, CodedErrorEventArgs e)
        {
            if (e == null || Activity.IsFinishing) return;
            // Only the latest alert is kept in AlertDialog, so OnDestroy can dismiss only that
            // one.
            AlertDialog = AlertDialogHelper.GetErrorDialog(e.ErrorCode, Activity);
            AlertDialog.Show();
        }

        protected virtual void OnMessagedErrorOccurred(object sender, MessagedErrorEventArgs e)
        {
            if (e == null || Activity.IsFinishing) return;
            AlertDialog = AlertDialogHelper.GetAlertDialog(e.FunctionalMessage, Activity);
            AlertDialog.Show();
        }

        protected virtual void OnIsBusyChanged(object sender, EventArgs e)
        {
            HandleProgressDialog(Resource.String.BusyLoading);
        }

        protected void HandleProgressDialog(int messageResourceId)
        {
            if (Activity.IsFinishing) return;
            // The state comes from ViewModel.IsBusy, not from the event arguments, so the method
            // can also be called directly with another message.
            if (ViewModel.IsBusy)
            {
                // ProgressDialog here names the Android type's static Show, not the property of
                // the same name; the final true makes the dialog indeterminate.
                ProgressDialog = ProgressDialog.Show(Activity, null, Resources.GetString(messageResourceId), true);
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
            if (Activity.IsFinishing) return;
            Toast.MakeText(Activity, Resources.GetString(messageResourceId), toastLength).Show();
        }

        public override void OnDestroy()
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

            // Removing the handlers means the view model no longer holds or calls into this
            // fragment after it is destroyed.
            if (ViewModel != null && _areEventsBound)
            {
                ViewModel.IsBusyChanged -= OnIsBusyChanged;
                ViewModel.CodedErrorOccurred -= OnCodedErrorOccurred;
                ViewModel.MessagedErrorOccurred -= OnMessagedErrorOccurred;
                _areEventsBound = false;
            }
        }
    }
}
