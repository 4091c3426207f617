using System;
using System.Drawing;

namespace MonoTouch.Design.XamlViewer
{
	/// <summary>
	/// A Xamarin.Forms XAML document to render once per size; the sizes are in pixels, which are
	/// ContentScale times the points the page is laid out in.
	/// </summary>
	[Serializable]
	public class XamlRenderInfo
	{
		public string Xaml { get; set; }
		public SizeF [] Sizes { get; set; }
		public int ContentScale { get; set; }
	}
}
