// Stands in for the manifest attributes of Android.App (Mono.Android): ActivityAttribute,
// IntentFilterAttribute, ServiceAttribute. The phone reads them to start the MainLauncher activity,
// to match intents and for NoHistory and SingleTop.
using System;
using Android.Content.PM;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public LaunchMode LaunchMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }

		public string[] Actions { get; private set; }
		public string[] Categories { get; set; }
		public string[] DataSchemes { get; set; }
		public string[] DataHosts { get; set; }
		public string DataPath { get; set; }
		public string[] DataPaths { get; set; }
		public bool AutoVerify { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Exported { get; set; }
	}
}
