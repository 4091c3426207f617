using System;

namespace Xamarin.Forms.Previewer
{
	/// <summary>
	/// The Xamarin.Forms in use is too old for the previewer to render its XAML.
	/// </summary>
	public class XamarinFormsTooOldException : Exception
	{
		public XamarinFormsTooOldException ()
			: base ("This version of Xamarin.Forms is too old to be previewed.")
		{
		}
	}
}
