// Stands in for Android.Content.PM.PackageManager (Mono.Android): package information read from the
// app's AndroidManifest.xml, which the app project copies beside its assembly (Properties/).
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
	[Flags]
	public enum PackageInfoFlags { }

	public class PackageInfo : Java.Lang.Object
	{
		public int VersionCode { get; internal set; }
		public string VersionName { get; internal set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		internal static XElement Manifest
		{
			get
			{
				var path = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
				return File.Exists(path) ? XDocument.Load(path).Root : new XElement("manifest");
			}
		}

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var manifest = Manifest;
			// Only the app's own package is known here, so any other name throws, where Android
			// finds any installed package.
			if ((string)manifest.Attribute("package") != packageName)
				throw new NameNotFoundException(packageName);
			int.TryParse((string)manifest.Attribute(AndroidNs + "versionCode"), out var versionCode);
			return new PackageInfo
			{
				VersionCode = versionCode,
				VersionName = (string)manifest.Attribute(AndroidNs + "versionName")
			};
		}

		public class NameNotFoundException : Exception
		{
			public NameNotFoundException(string name) : base(name) { }
		}
	}
}
