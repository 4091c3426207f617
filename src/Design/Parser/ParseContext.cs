using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// Where the parser is in a document: the XML node being read, the model object made from it
	/// and what the whole parse shares (the object cache, the session objects, the document model).
	/// A child context starts out with its parent's ModelObject, so the ParseElement hooks see the
	/// model they fill; ParseCore then replaces it with the child's own model (or null for a value).
	/// </summary>
	public class ParseContext
	{
		ServerParser parser;
		IosDocument storyboard;
		object controller, customClassManager, window;
		ICollection<string> viewsToHide;
		DeviceFamily? targetRuntime;

		public ParseContext (ParseContext parent, XObject xobject) : this (parent, xobject, null, null)
		{
		}

		/// <summary>
		/// A context for xobject under parent (null for a document's root). model is the initial
		/// ModelObject, the parent's when null; viewsToHide are the ids of the views to draw
		/// transparent, when null the parent's (none for a root: a load hides only what it is asked to).
		/// </summary>
		public ParseContext (ParseContext parent, XObject xobject, ModelObject model, string[] viewsToHide)
		{
			Parent = parent;
			XObject = xobject;
			ModelObject = model ?? parent?.ModelObject;
			Cache = parent?.Cache ?? new Dictionary<string, object> ();
			if (viewsToHide != null)
				this.viewsToHide = new HashSet<string> (viewsToHide);
		}

		/// <summary>
		/// The root context of a rendering session for a document: IsRoot, the target runtime of
		/// its targetRuntime attribute, the parser the factory gives for it and, as Storyboard and
		/// ModelObject, the document's model (without native objects) until a parse replaces it;
		/// viewsToHide as in the constructor.
		/// </summary>
		public static ParseContext CreateRenderingContext (XElement document, Func<DeviceFamily, ServerParser> parserFactory, string[] viewsToHide = null)
		{
			var context = new ParseContext (null, document, null, viewsToHide) { IsRoot = true };
			context.Parser = parserFactory (context.TargetRuntime);
			context.ModelObject = new MonoTouch.Design.Parser ().Parse (document, context.TargetRuntime);
			context.Storyboard = context.ModelObject as IosDocument;
			return context;
		}

		/// <summary>
		/// A child context for the same node, so that parsing it leaves this context's ModelObject alone.
		/// </summary>
		public ParseContext CreateSubcontext ()
		{
			return new ParseContext (this, XObject);
		}

		public ParseContext Parent { get; private set; }

		public XObject XObject { get; private set; }

		public XElement AsXElement {
			get { return XObject as XElement; }
		}

		public XAttribute AsXAttribute {
			get { return XObject as XAttribute; }
		}

		/// <summary>
		/// The local name of the element or attribute.
		/// </summary>
		public string LocalName {
			get { return AsXElement?.Name.LocalName ?? AsXAttribute?.Name.LocalName; }
		}

		/// <summary>
		/// The local name of the attribute; null for an element.
		/// </summary>
		public string AttributeName {
			get { return AsXAttribute?.Name.LocalName; }
		}

		/// <summary>
		/// The element's key attribute ("frame", "view"...); null for an attribute or an element without one.
		/// </summary>
		public string ElementKey {
			get { return AsXElement.AttributeOrDefault ("key"); }
		}

		public ServerParser Parser {
			get { return parser ?? Parent?.Parser; }
			set { parser = value; }
		}

		public ModelObject ModelObject { get; set; }

		/// <summary>
		/// The model of the enclosing element.
		/// </summary>
		public ModelObject ParentModel {
			get { return Parent?.ModelObject; }
		}

		/// <summary>
		/// The document being rendered: the one parsed in this context or, else, the parent's.
		/// </summary>
		public IosDocument Storyboard {
			get { return storyboard ?? Parent?.Storyboard; }
			internal set { storyboard = value; }
		}

		/// <summary>
		/// The native objects of the document by element id, shared by all contexts under one root.
		/// </summary>
		public Dictionary<string, object> Cache { get; private set; }

		/// <summary>
		/// The SessionController; inherited from the parent unless set.
		/// </summary>
		public object Controller {
			get { return controller ?? Parent?.Controller; }
			set { controller = value; }
		}

		public object CustomClassManager {
			get { return customClassManager ?? Parent?.CustomClassManager; }
			set { customClassManager = value; }
		}

		/// <summary>
		/// The UIWindow rendering happens in.
		/// </summary>
		public object Window {
			get { return window ?? Parent?.Window; }
			set { window = value; }
		}

		public bool IsRoot { get; set; }

		/// <summary>
		/// The set value, else the parent's, else that of the nearest targetRuntime attribute at or
		/// above the node.
		/// </summary>
		public DeviceFamily TargetRuntime {
			get {
				if (targetRuntime.HasValue)
					return targetRuntime.Value;
				if (Parent != null)
					return Parent.TargetRuntime;
				var element = AsXElement ?? XObject?.Parent;
				var attribute = element?.AncestorsAndSelf ().Select (e => e.Attribute ("targetRuntime")).FirstOrDefault (a => a != null);
				return IosDocument.ParseTargetRuntime (attribute?.Value);
			}
			set { targetRuntime = value; }
		}

		public bool IsWatchKitStoryboard {
			get { return TargetRuntime == DeviceFamily.AppleWatch; }
		}

		/// <summary>
		/// Ids of the views drawn transparent (never null).
		/// </summary>
		public ICollection<string> ViewsToHide {
			get { return viewsToHide ?? (IsRoot || Parent == null ? new HashSet<string> () : Parent.ViewsToHide); }
		}
	}
}
