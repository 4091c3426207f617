using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The &lt;dependencies&gt; element of a document: what it was made with. Nothing is rendered
	/// from it; the type system creates it for the element, hence the public constructor.
	/// </summary>
	[Serializable]
	public class Dependencies
	{
		public Dependencies ()
		{
		}
	}

	/// <summary>
	/// &lt;deployment identifier="iOS" version="..."/&gt;.
	/// </summary>
	[Serializable]
	public class Deployment
	{
		public Deployment ()
		{
		}

		public string Identifier { get; set; }

		public string Version { get; set; }

		public string DefaultVersion { get; set; }
	}

	/// <summary>
	/// &lt;development identifier="xcode" version="..."/&gt;.
	/// </summary>
	[Serializable]
	public class Development
	{
		public Development ()
		{
		}

		public string Identifier { get; set; }

		public string Version { get; set; }
	}

	/// <summary>
	/// &lt;plugIn identifier="com.apple.InterfaceBuilder.IBCocoaTouchPlugin" version="..."/&gt;.
	/// </summary>
	[Serializable]
	public class Plugin
	{
		public Plugin ()
		{
		}

		public string Identifier { get; set; }

		public string Version { get; set; }
	}
}
