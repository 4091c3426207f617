using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The folders of Xcode.app/Contents whose files the IDE's designer takes from the user's Xcode,
	/// each with the first Xcode version that has it.
	/// </summary>
	public static class DataPack
	{
		public static readonly Tuple<Version, string> [] IosDesignerData = {
			Tuple.Create (new Version (6, 0), "PlugIns/IDEInterfaceBuilderCocoaTouchIntegration.ideplugin/Contents/Resources"),
			Tuple.Create (new Version (7, 0), "SharedFrameworks/IBAutolayoutFoundation.framework/Resources"),
			Tuple.Create (new Version (9, 0), "PlugIns/IDEInterfaceBuilderCocoaTouchIntegration.ideplugin/Contents/Resources/SafeArea"),
		};
	}

	[Serializable]
	public class DataPackEntry
	{
		public string Filename { get; set; }
		public byte [] Content { get; set; }
	}
}
