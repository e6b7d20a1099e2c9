// Stands in for the notifications of Android.App (Mono.Android): NotificationChannel, NotificationManager,
// Notification with its Builder, PendingIntent, and Service. Posted notifications go to the phone's shade.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
	public enum NotificationImportance { Default = 3 }

	public class NotificationChannel : Java.Lang.Object
	{
		/// <summary>
		/// The name and importance are ignored here; only the id is kept, while Android stores all
		/// three on the channel.
		/// </summary>
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }

		public string Id { get; private set; }
		public int LightColor { get; set; }
		public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
		public void SetVibrationPattern(long[] pattern) { }
		public void EnableLights(bool lights) { }
		public void EnableVibration(bool vibration) { }
	}

	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();

		public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

		public void CreateNotificationChannel(NotificationChannel channel)
		{
			if (!Channels.ContainsKey(channel.Id)) Channels[channel.Id] = channel;
		}

		public void Notify(int id, Notification notification)
		{
			if (notification.ChannelId != null && !Channels.ContainsKey(notification.ChannelId))
				Console.Error.WriteLine($"notification {id} dropped: no channel {notification.ChannelId}");
			else
				Android.Phone.Os.Notify(id, notification);
		}
	}

	public class Notification : Java.Lang.Object
	{
		internal int Id;
		public string ChannelId { get; internal set; }
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public bool AutoCancel { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }

		public class Builder : Java.Lang.Object
		{
			readonly Notification _notification = new Notification();

			public Builder(Context context, string channelId) { _notification.ChannelId = channelId; }

			public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
			public Builder SetContentText(string text) { _notification.Text = text; return this; }
			/// <summary>
			/// The icon is ignored here, while Android rejects a notification posted without a
			/// valid small icon.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetAutoCancel(bool autoCancel) { _notification.AutoCancel = autoCancel; return this; }
			public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
			public Notification Build() => _notification;
		}
	}

	[Flags]
	public enum PendingIntentFlags { UpdateCurrent = 0x08000000, Immutable = 0x04000000 }

	public class PendingIntent : Java.Lang.Object
	{
		PendingIntent(Context context, Intent intent) { Context = context; Intent = new Intent(intent); }

		internal Context Context { get; private set; }
		internal Intent Intent { get; private set; }

		/// <summary>
		/// The requestCode and flags are ignored here, so every call makes a new PendingIntent,
		/// whereas Android matches an existing one and, with UpdateCurrent, replaces its extras.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

		public void Send() => Android.Phone.Os.StartActivity(Context, Intent, -1);
	}

	public class Service : Context { }
}
