// Part of the phone: the resource side of Mono.Android. Layouts are inflated from Resources/layout/*.xml
// beside the app's assembly (ids and names through the app's Resource class); texts, string arrays and
// colours come from every Resources/values/*.xml; drawables from Resources/drawable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Android.Phone
{
	public static class Layouts
	{
		public const int ContentId = 0x01020002;
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static Dictionary<string, XElement> _values;
		static readonly Dictionary<string, Type> ViewTypes = typeof(View).Assembly.GetTypes()
			.Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract)
			.GroupBy(t => t.Name.ToLowerInvariant())
			.ToDictionary(g => g.Key, g => g.OrderBy(t => t.Namespace == "Android.Widget" ? 0 : 1).First());

		static string ResourcesFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Every named value of Resources/values/*.xml, keyed "string/name", "color/name", ...</summary>
		static Dictionary<string, XElement> Values => _values ??= Directory.Exists(Path.Combine(ResourcesFolder, "values"))
			? Directory.GetFiles(Path.Combine(ResourcesFolder, "values"), "*.xml").OrderBy(f => f)
				.SelectMany(f => XDocument.Load(f).Root.Elements())
				.Where(e => e.Attribute("name") != null)
				.GroupBy(e => e.Name.LocalName + "/" + (string)e.Attribute("name"))
				.ToDictionary(g => g.Key, g => g.Last())
			: new Dictionary<string, XElement>();

		internal static void Reset() => _values = null;

		static XElement Value(string kind, string name) =>
			Values.TryGetValue(kind + "/" + name, out var element) ? element : throw new NotFoundException(kind + "/" + name);

		public static string GetString(int id) => Unescape(Value("string", Os.ResourceName("String", id)).Value);

		public static string[] GetStringArray(string name) => Value("string-array", name).Elements("item").Select(i => ResolveText(i.Value)).ToArray();

		public static int GetColor(string name) => Color.ParseColor(ResolveColor(Value("color", name).Value));

		static string ResolveColor(string value) => value.StartsWith("@color/") ? Value("color", value.Substring(7)).Value.Trim() : value.Trim();

		/// <summary>A text attribute: @string/name gives that string, anything else is literal.</summary>
		public static string ResolveText(string value)
		{
			if (value == null) return null;
			if (value.StartsWith("@string/")) return Unescape(Value("string", value.Substring(8)).Value);
			return Unescape(value);
		}

		static string Unescape(string text)
		{
			text = text.Trim();
			if (text.Length >= 2 && text[0] == '"' && text[^1] == '"') text = text.Substring(1, text.Length - 2);
			return text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");
		}

		public static Drawable GetDrawable(string name)
		{
			var folder = Path.Combine(ResourcesFolder, "drawable");
			var file = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*").FirstOrDefault() : null;
			if (file == null) throw new NotFoundException("drawable/" + name);
			// Image files give a plain Drawable, and so does XML other than a shape, whereas
			// Android gives, for example, a BitmapDrawable or a StateListDrawable.
			if (Path.GetExtension(file) != ".xml") return new Drawable();
			var root = XDocument.Load(file).Root;
			return root.Name.LocalName == "shape" ? new GradientDrawable() : new Drawable();
		}

		static Drawable Background(string value)
		{
			if (value.StartsWith("@drawable/")) return GetDrawable(value.Substring(10));
			if (value.StartsWith("@color/") || value.StartsWith("#")) return new ColorDrawable(Color.ParseColor(ResolveColor(value)));
			return null;
		}

		public static View Inflate(Context context, int layoutId) => Inflate(context, Os.ResourceName("Layout", layoutId));

		static View Inflate(Context context, string layoutName)
		{
			var file = Path.Combine(ResourcesFolder, "layout", layoutName + ".xml");
			if (!File.Exists(file)) throw new NotFoundException("layout/" + layoutName);
			return Create(context, XDocument.Load(file).Root);
		}

		static View Create(Context context, XElement element)
		{
			View view;
			var tag = element.Name.LocalName;
			if (tag == "include")
			{
				view = Inflate(context, ((string)element.Attribute("layout")).Substring("@layout/".Length));
			}
			else
			{
				var kind = tag.Substring(tag.LastIndexOf('.') + 1);
				// A tag naming no known view type becomes a plain ViewGroup or View here, where
				// Android's inflater throws an InflateException for a class it cannot find.
				var type = ViewTypes.TryGetValue(kind.ToLowerInvariant(), out var known) ? known
					: element.HasElements || tag == "merge" ? typeof(ViewGroup) : typeof(View);
				view = (View)Activator.CreateInstance(type, context);
				view.Kind = kind;
				foreach (var child in element.Elements())
					((ViewGroup)view).AddView(Create(context, child));
			}

			var id = (string)element.Attribute(AndroidNs + "id");
			if (id != null) view.Id = Os.ResourceId("Id", id.Substring(id.IndexOf('/') + 1), id.StartsWith("@android:"));
			var visibility = (string)element.Attribute(AndroidNs + "visibility");
			if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if ((string)element.Attribute(AndroidNs + "enabled") == "false") view.Enabled = false;
			if ((string)element.Attribute(AndroidNs + "clickable") is string clickable) view.Clickable = clickable == "true";
			if ((string)element.Attribute(AndroidNs + "background") is string background) view.Background = Background(background);
			if (view is TextView textView)
			{
				if ((string)element.Attribute(AndroidNs + "text") is string text) textView.Text = ResolveText(text);
			}
			if (view is CompoundButton button && (string)element.Attribute(AndroidNs + "checked") == "true") button.Checked = true;
			return view;
		}

		/// <summary>The view and all views below it.</summary>
		public static IEnumerable<View> Descendants(View view)
		{
			yield return view;
			if (view is ViewGroup group)
				foreach (var child in group.Children.ToList())
					foreach (var descendant in Descendants(child))
						yield return descendant;
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string name) : base("Resource not found: " + name) { }
		}
	}
}
