using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The &lt;dependencies&gt; element of a document (what it was made with) and its
	/// &lt;deployment&gt;, &lt;development&gt; and &lt;plugIn&gt; children. The type system maps the
	/// elements to these types; the parser skips the element, so nothing is read into them.
	/// </summary>
	[Serializable]
	public class Dependencies
	{
	}

	[Serializable]
	public class Deployment
	{
	}

	[Serializable]
	public class Development
	{
	}

	[Serializable]
	public class Plugin
	{
	}
}
