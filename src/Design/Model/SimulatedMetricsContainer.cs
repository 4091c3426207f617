using System;
using System.Drawing;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// The simulated metrics of one object (or the defaults of a document): status bar, top bar,
	/// bottom bar, orientation and destination. Each can be left to inherit (not set), set, or set
	/// to nothing (the document's &lt;nil key="..."/&gt;); the Set flags tell these apart.
	/// </summary>
	[Serializable]
	public class SimulatedMetricsContainer
	{
		SimulatedStatusBarMetrics statusBar;
		SimulatedBarMetrics topBar;
		SimulatedBarMetrics bottomBar;
		SimulatedOrientationMetrics orientation;
		SimulatedDestinationMetrics destination;
		bool statusBarSet;
		bool topBarSet;
		bool bottomBarSet;
		bool orientationSet;
		bool destinationSet;
		SizeF? freeformSize;

		public SimulatedStatusBarMetrics StatusBar {
			get { return statusBar; }
			set {
				statusBar = value;
				statusBarSet = true;
			}
		}

		public SimulatedBarMetrics TopBar {
			get { return topBar; }
			set {
				topBar = value;
				topBarSet = true;
			}
		}

		public SimulatedBarMetrics BottomBar {
			get { return bottomBar; }
			set {
				bottomBar = value;
				bottomBarSet = true;
			}
		}

		/// <summary>
		/// Null means portrait.
		/// </summary>
		public SimulatedOrientationMetrics Orientation {
			get { return orientation; }
			set {
				orientation = value;
				orientationSet = true;
			}
		}

		public SimulatedDestinationMetrics Destination {
			get { return destination; }
			set {
				destination = value;
				destinationSet = true;
				ApplyFreeformSize ();
			}
		}

		/// <summary>
		/// True when a top bar (possibly nothing) is given or inferred rather than left unspecified.
		/// </summary>
		public bool TopBarSet {
			get { return topBarSet; }
		}

		/// <summary>
		/// True when any of the metrics was given.
		/// </summary>
		public bool HasMetrics {
			get { return statusBarSet || topBarSet || bottomBarSet || orientationSet || destinationSet; }
		}

		/// <summary>
		/// Sets the metrics a document gives under a key: the keys of an object
		/// ("simulatedStatusBarMetrics", "simulatedTopBarMetrics", "simulatedBottomBarMetrics",
		/// "simulatedOrientationMetrics", "simulatedDestinationMetrics") or of a document's
		/// defaults ("statusBar", "topBar", "bottomBar", "orientation", "destination"); null sets
		/// nothing (a &lt;nil&gt;). "freeformSize" takes a SizeF for the freeform destination.
		/// False when the key or the kind of metrics does not fit.
		/// </summary>
		public bool SetMetrics (string key, object metrics)
		{
			switch (key) {
			case "simulatedStatusBarMetrics":
			case "statusBar":
				if (metrics != null && !(metrics is SimulatedStatusBarMetrics))
					return false;
				StatusBar = (SimulatedStatusBarMetrics) metrics;
				return true;
			case "simulatedTopBarMetrics":
			case "topBar":
				if (metrics != null && !(metrics is SimulatedBarMetrics))
					return false;
				TopBar = (SimulatedBarMetrics) metrics;
				return true;
			case "simulatedBottomBarMetrics":
			case "bottomBar":
				if (metrics != null && !(metrics is SimulatedBarMetrics))
					return false;
				BottomBar = (SimulatedBarMetrics) metrics;
				return true;
			case "simulatedOrientationMetrics":
			case "orientation":
				if (metrics != null && !(metrics is SimulatedOrientationMetrics))
					return false;
				Orientation = (SimulatedOrientationMetrics) metrics;
				return true;
			case "simulatedDestinationMetrics":
			case "destination":
				if (metrics != null && !(metrics is SimulatedDestinationMetrics))
					return false;
				Destination = (SimulatedDestinationMetrics) metrics;
				return true;
			case "freeformSize":
				if (!(metrics is SizeF))
					return false;
				freeformSize = (SizeF) metrics;
				var freeform = destination as SimulatedFreeformSizeMetrics;
				if (freeform != null)
					freeform.Size = freeformSize.Value;
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Takes one child element of an object or of a &lt;simulatedMetricsContainer&gt;: a
		/// metrics element, a &lt;nil key="..."/&gt; or the &lt;size key="freeformSize"/&gt;.
		/// False when the element is none of these.
		/// </summary>
		public bool Load (XElement element)
		{
			if (element == null)
				return false;
			var key = element.AttributeOrDefault ("key");
			if (key == null)
				return false;

			var name = element.Name.LocalName;
			if (name == "nil")
				return IsMetricsKey (key) && SetMetrics (key, null);
			if (name == "size") {
				if (key != "freeformSize")
					return false;
				var size = new SizeF (element.AttributeOrDefault ("width", 0f), element.AttributeOrDefault ("height", 0f));
				return SetMetrics (key, size);
			}

			var metrics = CreateMetrics (element);
			return metrics != null && SetMetrics (key, metrics);
		}

		/// <summary>
		/// A container with the metrics of a &lt;simulatedMetricsContainer&gt; element.
		/// </summary>
		public static SimulatedMetricsContainer FromElement (XElement element)
		{
			var container = new SimulatedMetricsContainer ();
			if (element != null) {
				foreach (var child in element.Elements ())
					container.Load (child);
			}
			return container;
		}

		/// <summary>
		/// The metrics object for a metrics element, with its attributes read; null when the
		/// element is not a metrics element.
		/// </summary>
		public static SimulatedMetrics CreateMetrics (XElement element)
		{
			if (element == null)
				return null;
			var metrics = CreateMetrics (element.Name.LocalName);
			if (metrics != null)
				metrics.Load (element);
			return metrics;
		}

		/// <summary>
		/// A new metrics object for the name of a metrics element, or null.
		/// </summary>
		public static SimulatedMetrics CreateMetrics (string elementName)
		{
			switch (elementName) {
			case "simulatedStatusBarMetrics":
				return new SimulatedStatusBarMetrics ();
			case "simulatedNavigationBarMetrics":
				return new SimulatedNavigationBarMetrics ();
			case "simulatedToolbarMetrics":
				return new SimulatedToolbarMetrics ();
			case "simulatedTabBarMetrics":
				return new SimulatedTabBarMetrics ();
			case "simulatedOrientationMetrics":
				return new SimulatedOrientationMetrics ();
			case "simulatedScreenMetrics":
				return new SimulatedScreenMetrics ();
			case "freeformSimulatedSizeMetrics":
				return new SimulatedFreeformSizeMetrics ();
			case "splitViewDetailSimulatedSizeMetrics":
				return new SimulatedSplitViewDetailSizeMetrics ();
			case "splitViewMasterSimulatedSizeMetrics":
				return new SimulatedSplitViewMasterSizeMetrics ();
			case "modalPageSheetSimulatedSizeMetrics":
				return new SimulatedModalPageSheetMetrics ();
			case "modalFormSheetSimulatedSizeMetrics":
				return new SimulatedModalFormSheetMetrics ();
			default:
				return null;
			}
		}

		/// <summary>
		/// A new container with, for each of the metrics, this container's value when it is set here,
		/// else the fallback's.
		/// </summary>
		public SimulatedMetricsContainer MergeWith (SimulatedMetricsContainer fallback)
		{
			var result = Clone ();
			if (fallback == null)
				return result;
			if (!statusBarSet && fallback.statusBarSet) {
				result.statusBar = fallback.statusBar;
				result.statusBarSet = true;
			}
			if (!topBarSet && fallback.topBarSet) {
				result.topBar = fallback.topBar;
				result.topBarSet = true;
			}
			if (!bottomBarSet && fallback.bottomBarSet) {
				result.bottomBar = fallback.bottomBar;
				result.bottomBarSet = true;
			}
			if (!orientationSet && fallback.orientationSet) {
				result.orientation = fallback.orientation;
				result.orientationSet = true;
			}
			if (!destinationSet && fallback.destinationSet) {
				result.destination = fallback.destination;
				result.destinationSet = true;
			}
			if (!result.freeformSize.HasValue)
				result.freeformSize = fallback.freeformSize;

			// A freeform destination inherited from the fallback takes this container's own size.
			var freeform = result.destination as SimulatedFreeformSizeMetrics;
			if (freeform != null && freeformSize.HasValue && freeform.Size != freeformSize.Value)
				result.destination = new SimulatedFreeformSizeMetrics { Size = freeformSize.Value };
			return result;
		}

		public SimulatedMetricsContainer Clone ()
		{
			return (SimulatedMetricsContainer) MemberwiseClone ();
		}

		static bool IsMetricsKey (string key)
		{
			return key != "freeformSize" && new SimulatedMetricsContainer ().SetMetrics (key, null);
		}

		void ApplyFreeformSize ()
		{
			var freeform = destination as SimulatedFreeformSizeMetrics;
			if (freeform != null && freeformSize.HasValue && freeform.Size.IsEmpty)
				freeform.Size = freeformSize.Value;
		}
	}
}
