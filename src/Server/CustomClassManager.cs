/*
 * Finds user-defined types that can be used in the designer and records them by their Objective-C
 * name. Add calls GetCustomClassInfo, which filters the type, builds a catalog item by copying the
 * snippet of the nearest base class known to the catalogs with customClass set, and collects its
 * editable properties. Add then runs the type's static constructor and stores the info in Classes.
 * TryGetCustomClassInfo and ToType look entries up by that name.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Foundation;
using UIKit;
using CoreGraphics;

namespace MonoTouch.Design.Server
{
	public class CustomClassManager
	{
		/// <summary>
		/// Gives the editor format and hint for each supported property type. A property whose
		/// type, or enum underlying type, is missing here is skipped.
		/// </summary>
		private static readonly Dictionary<Type, Tuple<string, string>> typeToFormatAndHint = new Dictionary<Type, Tuple<string, string>> {
			{ typeof (bool), Tuple.Create ("boolean", (string)null) },
			{ typeof (Int32), Tuple.Create ("number", (string)null) },
			{ typeof (Int16), Tuple.Create ("number", (string)null) },
			{ typeof (Int64), Tuple.Create ("number", (string)null) },
			{ typeof (Single), Tuple.Create ("number", "float") },
			{ typeof (Double), Tuple.Create ("number", "float") },
			{ typeof (String), Tuple.Create ("string", (string)null) },
			{ typeof (SizeF), Tuple.Create ("size", (string)null) },
			{ typeof (UIColor), Tuple.Create ("color", (string)null) },
			{ typeof (UIImage), Tuple.Create ("image", (string)null) },
			{ typeof (nint), Tuple.Create ("number", (string)null) },
			{ typeof (nfloat), Tuple.Create ("number", "float") },
		};
	
		public CustomClassManager ()
		{
			Classes = new SerializableDictionary<CustomClassInfo> ();
		}
	
		public SerializableDictionary<CustomClassInfo> Classes {
			get;
			set;
		}
	
		public CustomClassInfo Add (Type type)
		{
			var info = GetCustomClassInfo (type);
			if (info != null) {
				try {
					// Running the static constructor here means a failure is stored on the info,
					// unwrapped from TypeInitializationException, and the class is still added.
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor (info.Type.TypeHandle);
				} catch (Exception ex) {
					info.StaticCtorException = ex is TypeInitializationException ? ex.InnerException : ex;
				}
					
				// A type registered under an existing name replaces the earlier entry.
				Classes [info.ObjCTypeName] = info;
			}
			
			return info;
		}
	
		public CustomClassInfo TryGetCustomClassInfo (string objcName)
		{
			CustomClassInfo info;

			// A null or blank name returns null without a lookup.
			if (!string.IsNullOrWhiteSpace (objcName) && Classes.TryGetValue (objcName, out info))
				return info;

			return null;
		}
		
		public Type ToType (string objcName)
		{
			var typeInfo = TryGetCustomClassInfo (objcName);
			return typeInfo == null ? null : typeInfo.Type;
		}

		static CustomClassInfo GetCustomClassInfo (Type type)
		{
			var info = new CustomClassInfo ();
			
			//a custom class must be a concrete class with a native handle constructor
			if (!type.IsClass || type.IsAbstract || type.GetConstructor(new Type [] { typeof (IntPtr) }) == null) {
				return null;
			}
			
			//filter out SDK classes. 
			if (type.IsDeclaredInMonoTouch ()) {
				return null;
			}
			
			var dtv = (DesignTimeVisibleAttribute) Attribute.GetCustomAttribute (type, typeof (DesignTimeVisibleAttribute), false);
			// Without the attribute, the type must implement IComponent; with the attribute, its
			// Visible flag decides.
			if (dtv == null && !typeof (IComponent).IsAssignableFrom (type) || dtv != null && !dtv.Visible) {
				return null;
			}
			
			var ra = (RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (RegisterAttribute), false);
			if (ra == null) {
				return null;
			}
			
			if (ra.SkipRegistration) {
				return null;
			}

			info.Type = type;
			// Falls back to the full .NET name when the Register attribute gives no name.
			info.ObjCTypeName = ra.Name ?? type.FullName;

			var catalogItem = GetCatalogItem (type, info.ObjCTypeName);
			if (catalogItem == null)
				return null;
			info.CatalogItem = catalogItem;

			info.CustomProperties = GetCustomProperties (type);
			var categoryAttribute = (CategoryAttribute) Attribute.GetCustomAttribute (type, typeof (CategoryAttribute), false); 
			if (categoryAttribute != null)
				info.ToolboxCategory = categoryAttribute.Category;
			
			return info;
		}

		static CatalogItem GetCatalogItem (Type type, string objCTypeName)
		{
			var catItem = new CatalogItem ();

			var dna = (DisplayNameAttribute) Attribute.GetCustomAttribute (type, typeof (DisplayNameAttribute), false);

			// Views, view controllers and collection layouts keep the item's default class. Other
			// NSObject subclasses become "NSObject" items with a drag image, and every other type
			// is rejected.
			if (typeof (UIView).IsAssignableFrom (type) || typeof (UIViewController).IsAssignableFrom (type) || typeof (UICollectionViewLayout).IsAssignableFrom (type)) {
				//no-op
			} else if (typeof (NSObject).IsAssignableFrom (type)) {
				catItem.Class = "NSObject";
				catItem.IconDragImage = true;
			} else {
				return null;
			}
			catItem.Name = dna != null ? dna.DisplayName : type.Name.ToHumanString ();

			var currentType = type;
			CatalogItem parentItem = null;
			// Walks up the type and its base types until one has a catalog item by short name. For
			// example, a MyButton deriving from UIButton uses UIButton's item.
			do {
				parentItem = Catalog.MainCatalog.GetItemForClass (currentType.Name) ?? Catalog.UtilityCatalog.GetItemForClass (currentType.Name);
				currentType = currentType.BaseType;
			} while (parentItem == null && currentType != null);
			if (parentItem == null)
				return null;
			
			var baseSnippet = parentItem.Snippet;
			if (baseSnippet == null) {
				return null;
			}
			
			var snippetElements = baseSnippet.CreateFragmentElements ();
			if (snippetElements == null || snippetElements.Length < 1)
				return null;
			
			// Only the first fragment element gets the customClass attribute.
			var element = GetRootClassElement (snippetElements[0]);
			//set the ObjCTypeName to the XIB's customClass attribute
			element.SetAttributeValue ("customClass", objCTypeName);
			
			catItem.Snippet = new Snippet (snippetElements);

			return catItem;
		}

		static CustomPropertyInfo[] GetCustomProperties (Type type)
		{
			var name2info = new Dictionary<string, CustomPropertyInfo> ();
			// A property is kept only if it has both a getter and a setter, is marked
			// Browsable(true) and has Export. It is keyed by selector or property name, and a
			// later duplicate replaces an earlier one.
			foreach (var pi in type.GetProperties ()) {
				if (!pi.CanRead || !pi.CanWrite)
					continue;

				var browsable = pi.GetCustomAttribute<BrowsableAttribute> (true);
				if (browsable == null || !browsable.Browsable)
					continue;
				
				var export = pi.GetCustomAttribute<ExportAttribute> (true);
				if (export == null)
					continue;
				
				var info = new CustomPropertyInfo {
					Name = export.Selector ?? pi.Name,
					DisplayName =  pi.GetCustomAttributes<DisplayNameAttribute> ().Select (dn => dn.DisplayName).FirstOrDefault () ?? pi.Name.ToHumanString ()
				};

				if (!TrySetupForType (info, pi.PropertyType))
					continue;
				
				name2info [info.Name] = info;
			}

			return name2info.Values.ToArray ();
		}
		
		static XElement GetRootClassElement (XElement element)
		{
			// For a scene, the view controller element is used instead, and its "view" child is
			// removed.
			if (element.Name.LocalName == "scene") {
				//the snippet is a scene, so find the viewController in the scene and use the name from that element instead
				element = element.Descendants ().FirstWithAttributeValue ("sceneMemberID", "viewController");
				
				// purge view children from the list, as this causes all sorts of layout shenanigans
				var viewChild = element.Elements ().FirstWithAttributeValue ("key", "view");
				if (viewChild != null)
					viewChild.Remove ();
			}
			return element;
		}

		static bool TrySetupForType (CustomPropertyInfo info, Type propertyType)
		{
			Tuple<string, string> formatAndHint;

			// For an enum, Values lists each name with its value converted to the underlying type,
			// and that type then selects the format. For example, an int-backed enum gets
			// "number".
			if (propertyType.IsEnum) {
				var names = Enum.GetNames (propertyType);
				var values = Enum.GetValues (propertyType);

				info.Values = new PropertyNameValue [names.Length];

				propertyType = Enum.GetUnderlyingType (propertyType);
				for (int i = 0; i < names.Length; i++) {
					info.Values [i] = new PropertyNameValue {
						Name = names [i],
						Value = Convert.ChangeType (values.GetValue (i), propertyType)
					};
				}
			}
			
			if (!typeToFormatAndHint.TryGetValue (propertyType, out formatAndHint))
				return  false;

			info.Format = formatAndHint.Item1;
			info.FormatHint = formatAndHint.Item2;
			return true;
		}
	}
}
