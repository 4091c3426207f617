using System;
using System.Drawing;

namespace MonoTouch.Design
{
	/// <summary>
	/// A model object that is drawn: it has a frame, a content size and, after rendering, a PNG.
	/// </summary>
	[Serializable]
	public abstract class VisualObject : ModelObject
	{
		SizeF? contentSize;

		/// <summary>
		/// The frame in the coordinates of the scene, as last measured (or as the document gives
		/// it before rendering).
		/// </summary>
		public RectangleF Frame { get; set; }

		/// <summary>
		/// The size of the rendered image. It is the frame's size unless set (scroll views set it to
		/// the larger of their frame and their content).
		/// </summary>
		public SizeF ContentSize {
			get { return contentSize ?? Frame.Size; }
			set { contentSize = value; }
		}

		/// <summary>
		/// The PNG rendered for this object.
		/// </summary>
		public byte[] RenderedImage { get; set; }

		public virtual void SetFrame (RectangleF frame)
		{
			Frame = frame;
		}
	}
}
