/*
 * A parse context whose handle-to-model map is shared down a chain of nested contexts. A context
 * made from a WKParseContext reuses its parent's dictionary, while any other parent gets a fresh
 * one. Create binds a model to an item plist, allocating a plist when none is given, and records
 * that model under the plist's Handle. Images are looked up through the session controller's image
 * resources.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UIKit;

namespace MonoTouch.Design
{
	public class WKParseContext : ParseContext
	{
		public WKParseContext (ParseContext parent)
			: base (parent, parent.XObject)
		{
			var p = parent as WKParseContext;
			NativeViewMap = p != null ? p.NativeViewMap : new Dictionary<IntPtr,ProxiedUiKitObject>();
		}

		public Dictionary<IntPtr, ProxiedUiKitObject> NativeViewMap {
			get;
			set;
		}

		public NSMutableDictionary ItemPlist {
			get;
			set;
		}

		public static WKParseContext Create (ParseContext parent, ProxiedUiKitObject model, NSMutableDictionary itemPlist = null)
		{
			var self = new WKParseContext (parent);
			self.ModelObject = model;
			self.ItemPlist = itemPlist ?? new NSMutableDictionary ();
			// If the same plist is used twice, the earlier model under its handle is overwritten.
			self.NativeViewMap [self.ItemPlist.Handle] = model;
			return self;
		}

		public UIKit.UIImage GetImage (NSString imageName)
		{
			return GetImage ((string)imageName);
		}

		public UIKit.UIImage GetImage (string imageName)
		{
			// This assumes Controller is a SessionController. Any other controller type throws
			// InvalidCastException.
			var design = (MonoTouch.Design.Server.SessionController)Controller;
			return design.ImageResources.GetImage (imageName);
		}
	}
}
