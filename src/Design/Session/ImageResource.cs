using System;
using System.Drawing;

namespace MonoTouch.Design
{
	/// <summary>
	/// A file of the IDE's project that documents refer to by name: a bitmap (shown at Size) or a font.
	/// </summary>
	[Serializable]
	public class ImageResource
	{
		public enum ResourceType
		{
			Bitmap,
			Font,
		}

		public ResourceType Type { get; set; }
		public string ResourceName { get; set; }
		public byte [] Content { get; set; }
		public SizeF Size { get; set; }
	}

	/// <summary>
	/// An assembly of the IDE's project (with its debug symbols, if any) holding custom classes.
	/// </summary>
	[Serializable]
	public class AssemblyResource
	{
		public string Name { get; set; }
		public byte [] Content { get; set; }
		public byte [] Symbols { get; set; }
	}
}
