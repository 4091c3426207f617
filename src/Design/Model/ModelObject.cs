using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Designer;

namespace MonoTouch.Design
{
	/// <summary>
	/// Base of every object of the document model. The model travels to the IDE with the
	/// BinaryFormatter, so everything it holds is serializable except the XML element and the
	/// native objects, which stay on this side.
	/// </summary>
	[Serializable]
	public abstract class ModelObject
	{
		static readonly ModelObject[] NoChildren = new ModelObject [0];

		ModelObject parent;
		SizeClass currentSizeClass;

		/// <summary>
		/// The owning model object. It is serialized (the listener unparents the top-level objects
		/// before it serializes a response, so only the part below them travels).
		/// </summary>
		public ModelObject Parent {
			get { return parent; }
			set { parent = value; }
		}

		public string Id { get; set; }

		/// <summary>
		/// The element this object was parsed from: the same instance the parser was given.
		/// </summary>
		[field: NonSerialized]
		public XElement Element { get; set; }

		/// <summary>
		/// The size class the object is rendered for. Unless set on the object itself it is the one
		/// of its parent, and Any at the top.
		/// </summary>
		public SizeClass CurrentSizeClass {
			get {
				if (currentSizeClass != null)
					return currentSizeClass;
				return parent != null ? parent.CurrentSizeClass : SizeClass.Any;
			}
			set { currentSizeClass = value; }
		}

		/// <summary>
		/// False when the current size class excludes the object.
		/// </summary>
		public bool Installed { get; set; } = true;

		/// <summary>
		/// The error met while creating, parsing or rendering this object, if any.
		/// </summary>
		public ProxiedException Error { get; private set; }

		/// <summary>
		/// Records an error on the object, replacing an earlier one. The exception is kept as a
		/// ProxiedException so it can travel to the IDE whatever its type. Null is accepted and
		/// leaves the current error as it is.
		/// </summary>
		public void SetError (Exception error)
		{
			if (error == null)
				return;
			Error = error as ProxiedException ?? new ProxiedException (error);
		}

		/// <summary>
		/// The model objects this object holds directly. Each kind adds its own members.
		/// </summary>
		public virtual IEnumerable<ModelObject> Children {
			get { return NoChildren; }
		}

		/// <summary>
		/// All descendants, depth first, each parent before its children and children in the order
		/// of <see cref="Children"/>. An object reachable twice is returned once.
		/// </summary>
		public IEnumerable<ModelObject> WalkChildren ()
		{
			var seen = new HashSet<ModelObject> ();
			seen.Add (this);
			var stack = new Stack<ModelObject> ();
			PushChildren (stack, this);

			while (stack.Count > 0) {
				var current = stack.Pop ();
				if (!seen.Add (current))
					continue;
				yield return current;
				PushChildren (stack, current);
			}
		}

		static void PushChildren (Stack<ModelObject> stack, ModelObject model)
		{
			var children = model.Children;
			if (children == null)
				return;
			var list = children.Where (c => c != null).ToList ();
			for (int i = list.Count - 1; i >= 0; i--)
				stack.Push (list [i]);
		}

		/// <summary>
		/// The document this object belongs to: the first IosDocument up the parent chain.
		/// </summary>
		internal IosDocument FindDocument ()
		{
			for (var model = this; model != null; model = model.parent) {
				var document = model as IosDocument;
				if (document != null)
					return document;
			}
			return null;
		}

		/// <summary>
		/// The non-null children of an enumeration followed by those of the other arguments: each a
		/// model object or an enumeration of model objects.
		/// </summary>
		protected static IEnumerable<ModelObject> CombineChildren (IEnumerable<ModelObject> first, params object[] others)
		{
			if (first != null) {
				foreach (var model in first) {
					if (model != null)
						yield return model;
				}
			}
			foreach (var other in others) {
				var single = other as ModelObject;
				if (single != null) {
					yield return single;
					continue;
				}
				var many = other as System.Collections.IEnumerable;
				if (many == null)
					continue;
				foreach (var item in many) {
					var model = item as ModelObject;
					if (model != null)
						yield return model;
				}
			}
		}
	}
}
