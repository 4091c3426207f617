using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using CoreGraphics;
using MonoTouch.Design.Server;
using UIKit;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.Previewer
{
	public static class XamlToPng
	{
		static bool registrarIsStale = true;
		static Application application;
		static readonly HashSet<Assembly> registeredAssemblies = new HashSet<Assembly> ();
		static readonly MethodInfo registerDependency = typeof (DependencyService).GetMethods ().Single (m => m.Name == "Register" && m.GetGenericArguments ().Length == 1);

		static XamlToPng ()
		{
			// Assemblies posted by the IDE are loaded from bytes, so loading them by name (as XAML's
			// clr-namespace and xmlns lookups do) finds them only through this handler.
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) => {
				var name = new AssemblyName (e.Name).Name;
				return AppDomain.CurrentDomain.GetAssemblies ().FirstOrDefault (a => a.GetName ().Name == name);
			};
		}

		/// <summary>
		/// Makes the next rendering run Forms' registrar again, over the assemblies loaded since.
		/// </summary>
		public static void RefreshXamarinFormsRegistrar ()
		{
			registrarIsStale = true;
		}

		// Forms' registrar finds the [Dependency] types only of the assemblies loaded by the first
		// Forms.Init: those of assemblies loaded since are registered here.
		static void RunRegistrar ()
		{
			var initialized = Forms.IsInitialized;
			Forms.Init ();
			foreach (var assembly in Device.GetAssemblies ().Where (registeredAssemblies.Add)) {
				if (initialized)
					foreach (var dependency in assembly.GetCustomAttributesData ().Where (d => d.AttributeType == typeof (DependencyAttribute)))
						registerDependency.MakeGenericMethod ((Type)dependency.ConstructorArguments [0].Value).Invoke (null, null);
			}
		}

		/// <summary>
		/// Loads the XAML once and renders it laid out at each size, at Renderer.ScaleFactor pixels per
		/// point: one PNG per size.
		/// </summary>
		public static byte [][] RenderXamls (string xaml, SizeF [] sizesInPoints)
		{
			if (registrarIsStale) {
				RunRegistrar ();
				registrarIsStale = false;
			}
			if (application == null)
				application = new Application ();

			var page = LoadPage (xaml);
			application.MainPage = page;
			var view = Xamarin.Forms.Platform.iOS.Platform.CreateRenderer (page).NativeView;
			return sizesInPoints.Select (size => Render (page, view, size)).ToArray ();
		}

		static Page LoadPage (string xaml)
		{
			try {
				var root = XDocument.Parse (xaml).Root;
				var className = root.Attributes ().FirstOrDefault (a => a.Name.LocalName == "Class" && a.Name.NamespaceName.StartsWith ("http://schemas.microsoft.com/winfx/", StringComparison.Ordinal));
				var instance = CreateInstance (GetRootType (root.Name), className?.Value);
				instance.LoadFromXaml (xaml);
				var page = instance as Page;
				if (page != null)
					return page;
				var view = instance as View;
				if (view != null)
					return new ContentPage { Content = view };
				throw new NotSupportedException (String.Format ("A {0} is neither a page nor a view.", instance.GetType ().Name));
			} catch (TargetInvocationException ex) when (ex.InnerException != null) {
				throw new LoadXamlException (ex.InnerException);
			} catch (Exception ex) {
				throw new LoadXamlException (ex);
			}
		}

		// The page's code-behind class (x:Class), once its assembly is loaded, has the event handlers
		// that the XAML names: the page is made of that class, but only the root type's constructor
		// runs, since the class's own would load the XAML that was compiled into it.
		static object CreateInstance (Type rootType, string className)
		{
			var codeBehind = className == null ? null : AppDomain.CurrentDomain.GetAssemblies ().Select (a => a.GetType (className)).FirstOrDefault (t => t != null);
			if (codeBehind == null || codeBehind == rootType || !rootType.IsAssignableFrom (codeBehind))
				return Activator.CreateInstance (rootType);
			var instance = RuntimeHelpers.GetUninitializedObject (codeBehind);
			rootType.GetConstructor (Type.EmptyTypes).Invoke (instance, null);
			return instance;
		}

		// The root element's type, found as XAML finds types: a clr-namespace (or using:) names the
		// namespace and assembly, any other XML namespace is mapped by XmlnsDefinition attributes.
		static Type GetRootType (XName name)
		{
			var ns = name.NamespaceName;
			string [] candidates;
			if (ns.StartsWith ("clr-namespace:", StringComparison.Ordinal) || ns.StartsWith ("using:", StringComparison.Ordinal)) {
				var parts = ns.Substring (ns.IndexOf (':') + 1).Split (';').Select (p => p.Trim ()).ToArray ();
				var assembly = parts.Where (p => p.StartsWith ("assembly=", StringComparison.Ordinal)).Select (p => p.Substring (9)).FirstOrDefault ();
				candidates = new [] { parts [0] + "." + name.LocalName + (assembly != null ? ", " + assembly : "") };
			} else {
				candidates = AppDomain.CurrentDomain.GetAssemblies ()
					.SelectMany (a => a.GetCustomAttributes<XmlnsDefinitionAttribute> ().Select (d => new { Definition = d, Assembly = a }))
					.Where (d => d.Definition.XmlNamespace == ns)
					.Select (d => d.Definition.ClrNamespace + "." + name.LocalName + ", " + (d.Definition.AssemblyName ?? d.Assembly.FullName))
					.ToArray ();
			}
			var type = candidates.Select (c => Type.GetType (c)).FirstOrDefault (t => t != null);
			if (type == null)
				throw new XamlParseException (String.Format ("Type {0} not found in xmlns {1}", name.LocalName, ns));
			return type;
		}

		static byte [] Render (Page page, UIView view, SizeF size)
		{
			page.Measure (size.Width, size.Height, MeasureFlags.IncludeMargins);
			page.Layout (new Rectangle (0, 0, size.Width, size.Height));

			UIGraphics.BeginImageContextWithOptions (new CGSize (size.Width, size.Height), false, Renderer.ScaleFactor);
			try {
				view.Layer.RenderInContext (UIGraphics.GetCurrentContext ());
				using (var image = UIGraphics.GetImageFromCurrentImageContext ())
				using (var data = image.AsPNG ()) {
					var bytes = new byte [(int)data.Length];
					Marshal.Copy (data.Bytes, bytes, 0, bytes.Length);
					return bytes;
				}
			} finally {
				UIGraphics.EndImageContext ();
			}
		}
	}
}
