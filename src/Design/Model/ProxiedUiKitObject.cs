using System;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// The model of a UIKit object of the document (a view, a controller, a gesture recognizer,
	/// a placeholder...). It holds the native object it was parsed into; that object stays on
	/// this side when the model travels to the IDE.
	/// </summary>
	[Serializable]
	public class ProxiedUiKitObject : VisualObject
	{
		[NonSerialized]
		IosDocument storyboard;

		public ProxiedUiKitObject ()
		{
			SimulatedMetrics = new SimulatedMetricsContainer ();
			Outlets = new List<Outlet> ();
			Segues = new List<Segue> ();
		}

		/// <summary>
		/// The native object (a UIView, UIViewController, UIBarButtonItem, NSLayoutConstraint...).
		/// </summary>
		[field: NonSerialized]
		public object ProxiedObject { get; set; }

		/// <summary>
		/// The customClass of the element, if any.
		/// </summary>
		public string CustomClass { get; set; }

		/// <summary>
		/// The class name shown on placeholders: the custom class, else the class of the native
		/// object, else the element's name.
		/// </summary>
		public string DisplayClassName {
			get {
				if (!string.IsNullOrEmpty (CustomClass))
					return CustomClass;
				if (ProxiedObject != null)
					return ProxiedObject.GetType ().Name;
				return Element != null ? Element.Name.LocalName : GetType ().Name;
			}
		}

		/// <summary>
		/// The document the object belongs to: the one set (not serialized), else the first one up
		/// the parent chain. Null for an object parsed on its own.
		/// </summary>
		public IosDocument Storyboard {
			get { return storyboard ?? FindDocument (); }
			set { storyboard = value; }
		}

		/// <summary>
		/// The document's target runtime; iPhone for an object without a document.
		/// </summary>
		public DeviceFamily TargetRuntime {
			get { return Storyboard?.TargetRuntime ?? DeviceFamily.iPhone; }
		}

		public bool IsWatchKitStoryboard {
			get { return TargetRuntime == DeviceFamily.AppleWatch; }
		}

		public bool IsTVStoryboard {
			get { return TargetRuntime == DeviceFamily.AppleTV; }
		}

		/// <summary>
		/// The simulated metrics given on this object itself (never null; empty when none).
		/// IosDocument.CalculateMetrics merges them with the inherited ones.
		/// </summary>
		public SimulatedMetricsContainer SimulatedMetrics { get; set; }

		/// <summary>
		/// True when the object's own element sets some simulated metrics.
		/// </summary>
		public bool HasSimulatedMetrics {
			get { return SimulatedMetrics != null && SimulatedMetrics.HasMetrics; }
		}

		public List<Outlet> Outlets { get; set; }

		public List<Segue> Segues { get; set; }

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (base.Children, Outlets, Segues); }
		}
	}
}
