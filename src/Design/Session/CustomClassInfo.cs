using System;
using Xamarin.Designer;

namespace MonoTouch.Design
{
	/// <summary>
	/// A class of the IDE's project that documents can name as customClass.
	/// </summary>
	[Serializable]
	public class CustomClassInfo
	{
		[NonSerialized]
		Type type;
		Exception staticCtorException;

		public Type Type {
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// What the class's static constructor threw, kept as a ProxiedException so it serializes.
		/// </summary>
		public Exception StaticCtorException {
			get { return staticCtorException; }
			set { staticCtorException = value == null ? null : value as ProxiedException ?? new ProxiedException (value); }
		}

		public string ObjCTypeName { get; set; }
		public CatalogItem CatalogItem { get; set; }
		public CustomPropertyInfo [] CustomProperties { get; set; }
		public string ToolboxCategory { get; set; }
	}

	/// <summary>
	/// A property of a custom class that the IDE lets the user set; Format is its kind ("number",
	/// "color", ...), Values its choices when it is an enum.
	/// </summary>
	[Serializable]
	public class CustomPropertyInfo
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Format { get; set; }
		public string FormatHint { get; set; }
		public PropertyNameValue [] Values { get; set; }
	}

	[Serializable]
	public class PropertyNameValue
	{
		public string Name { get; set; }
		public object Value { get; set; }
	}
}
