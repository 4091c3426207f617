using System;
using System.Drawing;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// Base of the simulated metrics of a document (&lt;simulatedStatusBarMetrics&gt;,
	/// &lt;simulatedNavigationBarMetrics&gt;, &lt;simulatedScreenMetrics&gt;...): what the designer
	/// pretends surrounds a controller or view.
	/// </summary>
	[Serializable]
	public abstract class SimulatedMetrics
	{
		/// <summary>
		/// Reads the attributes of the metrics element.
		/// </summary>
		internal virtual void Load (XElement element)
		{
		}
	}

	/// <summary>
	/// A status bar (&lt;simulatedStatusBarMetrics statusBarStyle="..."/&gt;).
	/// </summary>
	[Serializable]
	public class SimulatedStatusBarMetrics : SimulatedMetrics
	{
		public string StatusBarStyle { get; set; }

		internal override void Load (XElement element)
		{
			StatusBarStyle = element.AttributeOrDefault ("statusBarStyle");
		}
	}

	/// <summary>
	/// A top or bottom bar (navigation bar, toolbar, tab bar).
	/// </summary>
	[Serializable]
	public class SimulatedBarMetrics : SimulatedMetrics
	{
		bool translucent;
		bool translucentSet;

		/// <summary>
		/// The translucent attribute; bars are translucent unless the document says otherwise.
		/// </summary>
		public bool Translucent {
			get { return translucentSet ? translucent : true; }
			set {
				translucent = value;
				translucentSet = true;
			}
		}

		public bool Prompted { get; set; }

		public string BarStyle { get; set; }

		public bool IsTranslucent {
			get { return Translucent; }
		}

		/// <summary>
		/// The translucent attribute, or defaultValue when the document does not give it.
		/// </summary>
		public bool IsTranslucentWithDefault (bool defaultValue)
		{
			return translucentSet ? translucent : defaultValue;
		}

		internal override void Load (XElement element)
		{
			if (element.Attribute ("translucent") != null)
				Translucent = element.AttributeOrDefault ("translucent", false);
			Prompted = element.AttributeOrDefault ("prompted", false);
			BarStyle = element.AttributeOrDefault ("barStyle");
		}
	}

	[Serializable]
	public class SimulatedNavigationBarMetrics : SimulatedBarMetrics
	{
	}

	[Serializable]
	public class SimulatedToolbarMetrics : SimulatedBarMetrics
	{
	}

	[Serializable]
	public class SimulatedTabBarMetrics : SimulatedBarMetrics
	{
	}

	/// <summary>
	/// &lt;simulatedOrientationMetrics orientation="..."/&gt;; no orientation means portrait.
	/// </summary>
	[Serializable]
	public class SimulatedOrientationMetrics : SimulatedMetrics
	{
		/// <summary>
		/// "portrait", "portraitUpsideDown", "landscapeLeft" or "landscapeRight"; null for portrait.
		/// </summary>
		public string Orientation { get; set; }

		public bool IsPortrait {
			get { return Orientation == null || !Orientation.StartsWith ("landscape", StringComparison.OrdinalIgnoreCase); }
		}

		internal override void Load (XElement element)
		{
			Orientation = element.AttributeOrDefault ("orientation");
		}
	}

	/// <summary>
	/// Base of the destination metrics: the screen or size a controller or view is shown at.
	/// </summary>
	[Serializable]
	public abstract class SimulatedDestinationMetrics : SimulatedMetrics
	{
	}

	/// <summary>
	/// A device screen (&lt;simulatedScreenMetrics type="retina4"/&gt;).
	/// </summary>
	[Serializable]
	public class SimulatedScreenMetrics : SimulatedDestinationMetrics
	{
		/// <summary>
		/// "retina3.5", "retina4", "retina47", "retina55", "iPad"...
		/// </summary>
		public string Type { get; set; }

		internal override void Load (XElement element)
		{
			Type = element.AttributeOrDefault ("type");
		}
	}

	/// <summary>
	/// A freely sized destination; its size is the controller's freeformSize (empty when none).
	/// </summary>
	[Serializable]
	public class SimulatedFreeformSizeMetrics : SimulatedDestinationMetrics
	{
		public SizeF Size { get; set; }

		internal override void Load (XElement element)
		{
			if (element.Attribute ("width") != null && element.Attribute ("height") != null)
				Size = new SizeF (element.AttributeOrDefault ("width", 0f), element.AttributeOrDefault ("height", 0f));
		}
	}

	[Serializable]
	public class SimulatedSplitViewDetailSizeMetrics : SimulatedDestinationMetrics
	{
	}

	[Serializable]
	public class SimulatedSplitViewMasterSizeMetrics : SimulatedDestinationMetrics
	{
	}

	[Serializable]
	public class SimulatedModalPageSheetMetrics : SimulatedDestinationMetrics
	{
	}

	[Serializable]
	public class SimulatedModalFormSheetMetrics : SimulatedDestinationMetrics
	{
	}
}
