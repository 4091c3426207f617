using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// A document: a storyboard or a xib (the &lt;document&gt; element).
	/// </summary>
	[Serializable]
	public abstract class IosDocument : ModelObject
	{
		/// <summary>
		/// useAutolayout="YES".
		/// </summary>
		public bool UseAutolayout { get; set; }

		/// <summary>
		/// useTraitCollections="YES": the document lays out per size class.
		/// </summary>
		public bool UseSizeClasses { get; set; }

		/// <summary>
		/// The device family of the targetRuntime attribute (see ParseTargetRuntime).
		/// </summary>
		public DeviceFamily TargetRuntime { get; set; } = DeviceFamily.iPhone;

		/// <summary>
		/// The &lt;simulatedMetricsContainer key="defaultSimulatedMetrics"&gt;, or null.
		/// </summary>
		public SimulatedMetricsContainer DefaultSimulatedMetrics { get; set; }

		/// <summary>
		/// The objects directly under the document: scenes, or a xib's objects.
		/// </summary>
		public abstract IEnumerable<ModelObject> TopLevelObjects { get; }

		public override IEnumerable<ModelObject> Children {
			get { return TopLevelObjects; }
		}

		/// <summary>
		/// The object of the document with the given id (the document itself included), or null.
		/// </summary>
		public ModelObject FindById (string id)
		{
			if (string.IsNullOrEmpty (id))
				return null;
			if (Id == id)
				return this;
			return WalkChildren ().FirstOrDefault (m => m.Id == id);
		}

		/// <summary>
		/// Puts replacement in the place of the top-level object with the given id (a scene of a
		/// storyboard, an object of a xib); an object with an id that is not there yet is added.
		/// </summary>
		public abstract void ReplaceToplevelById (string id, ModelObject replacement);

		/// <summary>
		/// The metrics the model is shown with: its own, then for a view controller those its
		/// containers imply (a navigation controller's bars for its root and the controllers pushed
		/// from it, a tab bar for the tabs of a tab bar controller), then those of the nearest
		/// enclosing object, and last the document's defaults. Never null.
		/// </summary>
		public SimulatedMetricsContainer CalculateMetrics (ProxiedUiKitObject model)
		{
			return CalculateMetrics (model, new HashSet<ModelObject> ());
		}

		SimulatedMetricsContainer CalculateMetrics (ProxiedUiKitObject model, HashSet<ModelObject> visiting)
		{
			var defaults = DefaultSimulatedMetrics ?? new SimulatedMetricsContainer ();
			if (model == null || !visiting.Add (model))
				return defaults.Clone ();

			try {
				var metrics = model.SimulatedMetrics ?? new SimulatedMetricsContainer ();

				var controller = model as ProxiedViewController;
				if (controller != null) {
					var inferred = InferMetrics (controller, visiting);
					if (inferred != null)
						return metrics.MergeWith (inferred);
				}

				for (var ancestor = model.Parent; ancestor != null; ancestor = ancestor.Parent) {
					var enclosing = ancestor as ProxiedUiKitObject;
					if (enclosing != null)
						return metrics.MergeWith (CalculateMetrics (enclosing, visiting));
				}
				return metrics.MergeWith (defaults);
			} finally {
				visiting.Remove (model);
			}
		}

		/// <summary>
		/// The metrics a controller gets from the controllers that lead to it, merged with theirs;
		/// null when nothing leads to it.
		/// </summary>
		SimulatedMetricsContainer InferMetrics (ProxiedViewController controller, HashSet<ModelObject> visiting)
		{
			if (string.IsNullOrEmpty (controller.Id))
				return null;

			var incoming = new List<Tuple<ProxiedUiKitObject, Segue>> ();
			foreach (var source in WalkChildren ().OfType<ProxiedUiKitObject> ()) {
				if (source.Segues == null)
					continue;
				foreach (var segue in source.Segues) {
					if (segue != null && segue.Destination == controller.Id)
						incoming.Add (Tuple.Create (source, segue));
				}
			}

			// Containment first: the root of a navigation controller, a tab of a tab bar controller.
			foreach (var pair in incoming) {
				var navigation = pair.Item1 as ProxiedNavigationController;
				if (navigation != null && pair.Item2.RichKind == "root") {
					var inferred = new SimulatedMetricsContainer ();
					inferred.TopBar = navigation.NavigationBarHidden ? null : new SimulatedNavigationBarMetrics ();
					if (!navigation.ToolbarHidden)
						inferred.BottomBar = new SimulatedToolbarMetrics ();
					return inferred.MergeWith (CalculateMetrics (navigation, visiting));
				}

				var tabBar = pair.Item1 as ProxiedTabBarController;
				if (tabBar != null && pair.Item2.RichKind == "tab") {
					var inferred = new SimulatedMetricsContainer ();
					inferred.BottomBar = new SimulatedTabBarMetrics ();
					return inferred.MergeWith (CalculateMetrics (tabBar, visiting));
				}
			}

			// Then a push from a controller (or from one of its views) inside a navigation stack.
			foreach (var pair in incoming) {
				var kind = pair.Item2.Kind;
				if (kind != "show" && kind != "push")
					continue;
				var source = FindController (pair.Item1);
				if (source == null || source == controller)
					continue;
				var sourceMetrics = CalculateMetrics (source, visiting);
				if (!(sourceMetrics.TopBar is SimulatedNavigationBarMetrics))
					continue;
				var inferred = new SimulatedMetricsContainer ();
				inferred.StatusBar = sourceMetrics.StatusBar;
				inferred.TopBar = sourceMetrics.TopBar;
				inferred.BottomBar = sourceMetrics.BottomBar;
				return inferred.MergeWith (DefaultSimulatedMetrics);
			}
			return null;
		}

		static ProxiedViewController FindController (ModelObject model)
		{
			for (; model != null; model = model.Parent) {
				var controller = model as ProxiedViewController;
				if (controller != null)
					return controller;
			}
			return null;
		}

		/// <summary>
		/// The device family of a targetRuntime attribute: "iOS.CocoaTouch" (iPhone),
		/// "iOS.CocoaTouch.iPad", "AppleTV", "watchKit"; iPhone when absent.
		/// </summary>
		public static DeviceFamily ParseTargetRuntime (string targetRuntime)
		{
			if (string.IsNullOrEmpty (targetRuntime))
				return DeviceFamily.iPhone;
			if (targetRuntime.IndexOf ("watch", StringComparison.OrdinalIgnoreCase) >= 0)
				return DeviceFamily.AppleWatch;
			if (targetRuntime.IndexOf ("AppleTV", StringComparison.OrdinalIgnoreCase) >= 0 || targetRuntime.IndexOf ("tvOS", StringComparison.OrdinalIgnoreCase) >= 0)
				return DeviceFamily.AppleTV;
			if (targetRuntime.IndexOf ("iPad", StringComparison.OrdinalIgnoreCase) >= 0)
				return DeviceFamily.iPad;
			return DeviceFamily.iPhone;
		}
	}
}
