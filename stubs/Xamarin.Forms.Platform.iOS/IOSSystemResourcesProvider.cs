// Stand-in for Xamarin.Forms' iOS system resources (the iOS platform layer is not served for this target): the Device.Styles label styles.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.iOS
{
	class IOSSystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources ()
		{
			var resources = new ResourceDictionary ();
			Add (resources, Device.Styles.TitleStyleKey, NamedSize.Title);
			Add (resources, Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
			Add (resources, Device.Styles.BodyStyleKey, NamedSize.Body);
			Add (resources, Device.Styles.CaptionStyleKey, NamedSize.Caption);
			Add (resources, Device.Styles.ListItemTextStyleKey, NamedSize.Body);
			Add (resources, Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
			return resources;
		}

		static void Add (ResourceDictionary resources, string key, NamedSize size)
		{
			var style = new Style (typeof (Label));
			style.Setters.Add (new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize (size, typeof (Label)) });
			resources [key] = style;
		}
	}
}
