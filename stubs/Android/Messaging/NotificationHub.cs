// Stands in for WindowsAzure.Messaging.NotificationHub (Azure notification hub SDK for Android):
// registrations are kept in memory and each one is written to standard error.
using System;
using System.Collections.Generic;
using Android.Content;

namespace WindowsAzure.Messaging
{
	public class NotificationHub : IDisposable
	{
		/// <summary>Template registrations per device token (hub path, template name, template, tags).</summary>
		public static Dictionary<string, List<string[]>> Registrations { get; } = new Dictionary<string, List<string[]>>();

		readonly string _path;

		public NotificationHub(string notificationHubPath, string connectionString, Context context)
		{
			_path = notificationHubPath;
		}

		public void RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
		{
			if (!Registrations.TryGetValue(pnsHandle, out var list))
				Registrations[pnsHandle] = list = new List<string[]>();
			list.Add(new[] { _path, templateName, template, string.Join(",", tags) });
			Console.Error.WriteLine($"notification hub {_path}: registered {pnsHandle} template {templateName} tags {string.Join(",", tags)}: {template}");
		}

		public void UnregisterAll(string pnsHandle)
		{
			Registrations.Remove(pnsHandle);
			Console.Error.WriteLine($"notification hub {_path}: unregistered all of {pnsHandle}");
		}

		public void Dispose() { }
	}
}
