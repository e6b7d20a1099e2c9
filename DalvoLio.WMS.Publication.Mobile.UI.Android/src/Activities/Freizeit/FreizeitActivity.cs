/*
 * Shows the free-time list held by the view model and builds a new list adapter each time that
 * list changes. On resume the list is fetched from the server; after the maintain screen closes,
 * the list it hands back is used instead. Taps and long presses only act on entries whose
 * CanBeMaintained is true. A tap opens the maintain screen for editing, and a long press asks for
 * confirmation and then deletes through the view model, whose RegistrationCompleted event delivers
 * the new list. List positions index ViewModel.FreizeitList directly, so the adapter must show
 * that list in the same order.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Utilities;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels.Freizeit;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Adapters;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;
using Google.Android.Material.FloatingActionButton;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using FreizeitEntity = DalvoLio.WMS.Publication.Mobile.Model.Entities.Freizeit.Freizeit;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities.Freizeit
{
    /// <summary>
    /// Screen that lists the employee's free time by date and then start; it opens the maintain
    /// screen to add or edit an entry, and a long press deletes one.
    /// </summary>
    [Activity]
    public class FreizeitActivity : BaseFragmentActivity<FreizeitOverviewViewModel>
    {
        private ListView _lvwFreizeit;
        private TextView _txtNoFreizeit;
        private FloatingActionButton _btnAddFreizeit;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Starting Freizeit");

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_freizeit);

            _lvwFreizeit = FindViewById<ListView>(Resource.Id.lvwFreizeit);
            _txtNoFreizeit = FindViewById<TextView>(Resource.Id.txtNoFreizeit);
            _btnAddFreizeit = FindViewById<FloatingActionButton>(Resource.Id.btnAddFreizeit);

            // Passing null opens the maintain screen in add mode, with no entry extra.
            _btnAddFreizeit.Click += (sender, e) => NavigateToFreizeitMaintainActivity(null);
            _lvwFreizeit.ItemClick += FreizeitItemClick;
            _lvwFreizeit.ItemLongClick += FreizeitItemLongClick;

            // The view model is created after the handlers are bound; this works because each
            // handler reads ViewModel only when it runs.
            ViewModel = new FreizeitOverviewViewModel();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Both handlers are detached in OnPause, so view-model results that arrive while the
            // screen is paused are not drawn.
            ViewModel.GetFreizeitOverviewCompleted += ReloadData;
            ViewModel.RegistrationCompleted += RegistrationCompleted;

            // Skipped when returning from the maintain screen, whose result OnActivityResult has
            // already shown.
            if (!IsFinishing && !BackFromPreviousActivity)
            {
                ViewModel.GetFreizeitOverview();
            }
        }

        protected override void OnPause()
        {
            ViewModel.GetFreizeitOverviewCompleted -= ReloadData;
            ViewModel.RegistrationCompleted -= RegistrationCompleted;

            base.OnPause();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Because && short-circuits, data is read only for an Ok result of this screen's
            // request. A cancelled result or an extra that cannot be read leaves the current list
            // as it is.
            if (requestCode == RequestCode && resultCode == Result.Ok
                && JsonSerializer.TryDeserialize(data.GetStringExtra(DataExchangeConstants.SerializedFreizeit), true, out List<FreizeitEntity> freizeitList))
            {
                // The returned list replaces the held one before the redraw, so later taps index
                // the new list.
                ViewModel.SetFreizeit(freizeitList);
                ReloadData(null, null);
            }
        }

        private void RegistrationCompleted(object sender, IList<FreizeitEntity> freizeitList)
        {
            // After a delete from this screen, the list returned by the server replaces the held
            // one and the view is rebuilt from it.
            ViewModel.SetFreizeit(freizeitList);
            ReloadData(sender, EventArgs.Empty);
        }

        private void ReloadData(object sender, EventArgs e)
        {
            // A snapshot array goes into a new adapter rather than updating the old one; its
            // positions match FreizeitList as long as the list is not replaced in between.
            var freizeitList = ViewModel.FreizeitList.ToArray();

            _lvwFreizeit.Adapter = new FreizeitOverviewAdapter(this, Resource.Layout.WorktimeOverviewHolder, freizeitList);
            // An empty list hides the ListView and shows the no-free-time text; any entry reverses
            // both.
            _lvwFreizeit.Visibility = freizeitList.Any() ? ViewStates.Visible : ViewStates.Gone;
            _txtNoFreizeit.Visibility = freizeitList.Any() ? ViewStates.Gone : ViewStates.Visible;
        }

        private void FreizeitItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes the view model's list directly, which relies on the adapter
            // having been built from that list in the same order.
            var freizeit = ViewModel.FreizeitList[e.Position];
            // Taps on entries that cannot be maintained are ignored without any message.
            if (freizeit.CanBeMaintained)
            {
                NavigateToFreizeitMaintainActivity(freizeit);
            }
        }

        private void FreizeitItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            var freizeit = ViewModel.FreizeitList[e.Position];
            if (!freizeit.CanBeMaintained)
            {
                return;
            }

            // The entry captured here is the one deleted on confirmation, even if the list is
            // reloaded while the dialog is open.
            AlertDialog = AlertDialogHelper.GetYesNoAlertDialog(Resource.String.freizeit_delete_question, this, userConfirmed =>
            {
                if (userConfirmed)
                {
                    ViewModel.DeleteFreizeit(freizeit);
                }
            });
            AlertDialog.Show();
        }

        /// <summary>
        /// Without an entry the maintain screen adds a new one; it returns the server's list under
        /// SerializedFreizeit.
        /// </summary>
        private void NavigateToFreizeitMaintainActivity(FreizeitEntity freizeit)
        {
            using (var intent = new Intent(this, typeof(FreizeitMaintainActivity)))
            {
                if (freizeit != null)
                {
                    // The entry is sent as JSON under the same key the maintain screen uses for
                    // the list it returns.
                    intent.PutExtra(DataExchangeConstants.SerializedFreizeit, JsonSerializer.Serialize(freizeit));
                }

                // OnActivityResult compares against this inherited RequestCode to recognise the
                // maintain screen's result.
                StartActivityForResult(intent, RequestCode);
            }
        }
    }
}
