/*
 * Sign-in screen. Its view model is built from the launching intent's data string and raises
 * LogOnCompleted. Pressing sign-in opens the login UI of the shared authenticator. On a valid
 * log-on, MainActivity is started again with the same link data and this screen finishes;
 * otherwise an error dialog is shown. Two touches in the top-right corner open the settings
 * screen, and Back goes to the launcher.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using DalvoLio.WMS.Publication.Mobile.Model.ViewModels;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Common;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Helpers;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Activities
{
    [Activity]
    public class UserLogOnActivity : BaseFragmentActivity<UserLogOnViewModel>
    {
        private Button _btnSignIn;
        private Button _btnFaq;
        /// <summary>
        /// Holds whether the first of the two corner touches has happened; touches elsewhere do not
        /// reset it.
        /// </summary>
        private bool _isSettingsButtonTouched;

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.UserLogOn);

            _btnSignIn = FindViewById<Button>(Resource.Id.btn_signin);
            _btnFaq = FindViewById<Button>(Resource.Id.btn_faq);

            ViewModel = new UserLogOnViewModel(Intent.DataString);
            ViewModel.LogOnCompleted += LogOnCompleted;

            _btnSignIn.Click += SignInClicked;
            _btnFaq.Click += NavigateToFaq;
        }

        /// <summary>
        /// The corner is the right quarter and top quarter of the screen, computed with integer
        /// division. On a 1080x1920 display, width/4 is 270 and height/4 is 480, so a Down event
        /// with RawX above 810 and RawY below 480 counts. The first such touch sets the flag and
        /// the second opens settings and clears it. Returning true consumes every touch event that
        /// reaches the activity.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            var dividedWidht = Resources.DisplayMetrics.WidthPixels / 4;
            var dividedHeight = Resources.DisplayMetrics.HeightPixels / 4;

            if ((e.Action == MotionEventActions.Down) && e.RawX > dividedWidht * 3 && e.RawY < dividedHeight)
            {
                if (_isSettingsButtonTouched)
                {
                    _isSettingsButtonTouched = false;
                    StartActivity(typeof(SettingsActivity));
                }
                else
                {
                    _isSettingsButtonTouched = true;
                }
            }

            return true;
        }

        private void LogOnCompleted(object sender, System.EventArgs e)
        {
            // On success the original link data is passed on, so a deeplink that arrived before
            // login is still followed afterwards.
            if (ViewModel.IsLogOnValid)
            {
                using (var intent = new Intent(this, typeof(MainActivity)))
                {
                    intent.SetData(Intent.Data);
                    StartActivity(intent);
                }

                Finish();
            }
            else
            {
                AlertDialog = AlertDialogHelper.GetAlertDialog(Resource.String.unexpected_error_title, this);
                AlertDialog.Show();
            }
        }

        private void SignInClicked(object sender, EventArgs e)
        {
            ShowLoginScreen();
        }

        private void ShowLoginScreen()
        {
            // The shared authenticator is used without a null check, so it must be set before the
            // sign-in button is pressed.
            var apiAuthenticator = AuthenticationState.Authenticator;

            // GetUI returns an Intent for the authenticator's login page; the toast tells the user
            // that a website is being shown.
            var uiActivityIntent = apiAuthenticator.GetUI(this);
            StartActivity(uiActivityIntent);
            ShowToast(Resource.String.userMessage_websiteShown, ToastLength.Short);
        }

        public override void OnBackPressed()
        {
            // As on the dashboard, Back sends the user to the home screen in a new, cleared task
            // instead of finishing this activity.
            using (var intent = new Intent(Intent.ActionMain))
            {
                intent.AddCategory(Intent.CategoryHome);
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
            }
        }
    }
}
