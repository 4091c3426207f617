using System;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// A storyboard document: its scenes.
	/// </summary>
	[Serializable]
	public class Storyboard : IosDocument
	{
		public Storyboard ()
		{
			Scenes = new List<Scene> ();
		}

		public List<Scene> Scenes { get; set; }

		/// <summary>
		/// The id of the initialViewController attribute.
		/// </summary>
		public string InitialViewController { get; set; }

		/// <summary>
		/// The UIColor of the document's tintColor, if any.
		/// </summary>
		[field: NonSerialized]
		public object GlobalTintColor { get; set; }

		public override IEnumerable<ModelObject> TopLevelObjects {
			get { return Scenes; }
		}

		/// <summary>
		/// Replaces the scene with the given id by a scene. Given a view controller, replaces the
		/// view controller of the scene that holds the one with that id instead.
		/// </summary>
		public override void ReplaceToplevelById (string id, ModelObject replacement)
		{
			if (string.IsNullOrEmpty (id) || replacement == null)
				return;

			var scene = replacement as Scene;
			if (scene != null) {
				scene.Parent = this;
				var index = Scenes.FindIndex (s => s != null && s.Id == id);
				if (index >= 0)
					Scenes [index] = scene;
				else
					Scenes.Add (scene);
				return;
			}

			var controller = replacement as ProxiedViewController;
			if (controller != null) {
				var owner = Scenes.Find (s => s != null && s.ViewController != null && s.ViewController.Id == id);
				if (owner != null) {
					owner.ViewController = controller;
					controller.Parent = owner;
				}
			}
		}
	}
}
