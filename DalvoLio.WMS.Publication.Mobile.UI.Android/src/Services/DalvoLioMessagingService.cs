/*
 * Bridges Firebase Cloud Messaging to the app. A refreshed token is handed to
 * AndroidPushNotificationManager to store, and each received message posts one notification. Only
 * the text under the manager's message key and the two schedule keys are read from the message
 * data, and the schedule keys become intent extras only when present.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Notification;
using DalvoLio.WMS.Publication.Mobile.UI.Android.Activities;
using Firebase.Messaging;

namespace DalvoLio.WMS.Publication.Mobile.UI.Android.Services
{
    /// <summary>
    /// Receives the device token and the schedule messages from Firebase. A message becomes a
    /// notification whose tap opens MainActivity with the scheduled week and year.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class DalvoLioMessagingService : FirebaseMessagingService
    {
        // Serves as both the PendingIntent request code and the notification id, so each message
        // replaces the previous notification instead of adding another.
        private const int NotificationId = 0;
        private const string ScheduledWeekNumberKey = "ScheduledWeekNumber";
        private const string ScheduledYearKey = "ScheduledYear";

        public override void OnNewToken(string token)
        {
            new AndroidPushNotificationManager().SaveDeviceToken(token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            // A message without the text key leaves text null, and the notification then shows
            // only the title.
            message.Data.TryGetValue(AndroidPushNotificationManager.MESSAGE_KEY, out var text);

            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            foreach (var key in new[] { ScheduledWeekNumberKey, ScheduledYearKey })
            {
                if (message.Data.TryGetValue(key, out var value))
                {
                    intent.PutExtra(key, value);
                }
            }

            // UpdateCurrent swaps the extras of an earlier pending intent for these ones.
            // Immutable is the mutability flag that Android 12 and later require.
            var pendingIntent = PendingIntent.GetActivity(this, NotificationId, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            var notification = new NotificationCompat.Builder(this, MainActivity.NOTIFICATION_CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.icon)
                .SetContentTitle(GetString(Resource.String.app_name))
                .SetContentText(text)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .Build();

            NotificationManagerCompat.From(this).Notify(NotificationId, notification);
        }
    }
}
