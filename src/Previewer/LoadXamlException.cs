using System;

namespace Xamarin.Forms.Previewer
{
	/// <summary>
	/// The XAML could not be loaded into a page; InnerException is Forms' own error.
	/// </summary>
	public class LoadXamlException : Exception
	{
		public LoadXamlException (Exception inner)
			: base ("The XAML could not be loaded: " + inner.Message, inner)
		{
		}
	}
}
