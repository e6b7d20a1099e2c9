// Stands in for Java.Lang (Mono.Android): Object, the base of the Android types, and Class.FromType.
using System;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		internal object Boxed;

		public virtual void Dispose() { }

		public static implicit operator Object(int value) => new Object { Boxed = value };

		public static explicit operator int(Object value) => (int)value.Boxed;
	}

	public class Class : Object
	{
		public Type Type { get; private set; }

		public static Class FromType(Type type) => new Class { Type = type };

		/// <summary>A static field of the class by its Java name (SERIF for Serif).</summary>
		public Java.Lang.Reflect.Field GetDeclaredField(string name)
		{
			// This looks up a static .NET property, ignoring case and underscores, where Java
			// matches declared fields by their exact name.
			var property = Type.GetProperty(name.Replace("_", ""), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.IgnoreCase);
			if (property == null) throw new NoSuchFieldException(name);
			return new Java.Lang.Reflect.Field(property);
		}
	}

	public class NoSuchFieldException : Exception
	{
		public NoSuchFieldException(string name) : base(name) { }
	}
}

namespace Java.Lang.Reflect
{
	public class Field : Java.Lang.Object
	{
		readonly System.Reflection.PropertyInfo _property;

		internal Field(System.Reflection.PropertyInfo property) { _property = property; }

		public bool Accessible { get; set; }

		public void Set(Java.Lang.Object obj, Java.Lang.Object value)
		{
			if (!Accessible) throw new System.FieldAccessException(_property.Name);
			_property.SetValue(obj, value, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, null, null);
		}
	}
}
