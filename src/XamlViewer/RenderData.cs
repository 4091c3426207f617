using System;
using Xamarin.Designer;

namespace MonoTouch.Design.XamlViewer
{
	/// <summary>
	/// The answer to a XAML rendering: one PNG per requested size, or the error that stopped it.
	/// </summary>
	[Serializable]
	public class RenderData
	{
		public RenderData ()
		{
		}

		public RenderData (ProxiedException exception)
		{
			Exception = exception;
		}

		public RenderData (byte [][] renderings)
		{
			Renderings = renderings;
		}

		public bool XamarinFormsTooOld { get; set; }
		public ProxiedException Exception { get; set; }
		public byte [][] Renderings { get; set; }
	}
}
