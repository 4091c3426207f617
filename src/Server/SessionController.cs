/*
 * Hosts a design session on the device side. Static setup locates the Xcode bundle and the
 * assembly directory from environment variables, chooses the render scale, selects catalog data
 * for the Xcode version, and indexes the .dll files under the assembly root so AssemblyResolve can
 * load them by name. Each instance builds a DesignSession that describes the device and tooling,
 * then loads custom-control assemblies, image and font resources, and layout XML. XML loading
 * keeps a RootContext: LoadFullXml clears it so the next document becomes the root, while later
 * loads parse child contexts against it and put their results back into its storyboard. The Xcode
 * version, data pack and locale list are computed once and cached in static fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.IO;
using Foundation;
using MonoTouch.Design;
using ObjCRuntime;
using TouchUnit.Bindings;
using UIKit;
using CoreGraphics;
using CoreText;

namespace MonoTouch.Design.Server
{
	public partial class SessionController
	{
		/// <summary>
		/// Set once by the static constructor. XcodeDeveloperRoot is derived from this value as its
		/// Contents/Developer subfolder.
		/// </summary>
		public static string XcodeAppRoot { get; }
		public static string XcodeDeveloperRoot { get; }
		public static string MonoTouchAssemblyRoot { get; }

		/// <summary>
		/// The primary variable is used exactly as given. A fallback variable holds a path inside
		/// the bundle, so it is cut back to the bundle root.
		/// </summary>
		static string TryGetXcodeAppRoot (string primaryEnvVar, params string[] fallbackEnvVars)
		{
			string result = Environment.GetEnvironmentVariable (primaryEnvVar);
			if (!string.IsNullOrEmpty (result))
				return result;
			foreach (var fallbackEnvVar in fallbackEnvVars) {
				result = Environment.GetEnvironmentVariable (fallbackEnvVar);
				if (!string.IsNullOrEmpty (result)) {
					// For example, ".../Xcode.app/Contents/Developer/Platforms/X" finds ".app" at
					// the match; adding 4 keeps everything up to and including ".app", giving
					// ".../Xcode.app".
					var index = result.IndexOf (".app/Contents/Developer", StringComparison.Ordinal);
					if (index > 0) {
						result = result.Substring (0, index + 4);
					} else {
						// The fallback variable is set but does not point inside an app bundle's
						// Developer folder, so the standard install location is assumed.
						result = "/Applications/Xcode.app";
					}
					LoggingService.LogWarning ("Environment variable '{0}' was not set, defaulting to {1}", primaryEnvVar, result);
					return result;
				}
			}
			// This runs from the static constructor, so the exception surfaces as a
			// TypeInitializationException on first use of the class.
			throw new NotSupportedException ("Cannot auto-detect the current xcode app bundle.");
		}

		/// <summary>
		/// An empty variable counts as unset and falls back to the default path, with a warning.
		/// </summary>
		static string TryGetMonoTouchAssemblyRoot (string primaryEnvVar, string fallbackDefault)
		{
			var result = Environment.GetEnvironmentVariable (primaryEnvVar);
			if (string.IsNullOrEmpty (result)) {
				result = fallbackDefault;
				LoggingService.LogWarning ("Environment variable '{0}' was not set, defaulting to {1}", primaryEnvVar, result);
			}
			return result;
		}

		/// <summary>
		/// Calling this static method forces the static constructor to run if it has not already.
		/// </summary>
		public static void Init ()
		{}

		/// <summary>
		/// The platform default is 1 for tvOS and 2 otherwise. FORCE_RETINA_QUALITY_FACTOR
		/// overrides it when set and must parse as an integer, or int.Parse throws.
		/// </summary>
		static void SetScaleFactor()
		{
			if (PlatformInfo.Host.Name == PlatformName.TvOS)
				Renderer.ScaleFactor = 1;
			else
				Renderer.ScaleFactor = 2;
			if (Environment.GetEnvironmentVariable ("FORCE_RETINA_QUALITY_FACTOR") != null)
				Renderer.ScaleFactor = int.Parse (Environment.GetEnvironmentVariable ("FORCE_RETINA_QUALITY_FACTOR"));
			LoggingService.LogInfo ("Retina scale factor set to: {0}", Renderer.ScaleFactor);
		}		

		/// <summary>
		/// Maps assembly names to file paths under MonoTouchAssemblyRoot. It is keyed with
		/// Comparers.AssemblyName, so lookups ignore public key tokens where that comparer does.
		/// </summary>
		static Dictionary<AssemblyName, string> gacAssemblyPaths;
		/// <summary>
		/// Registered custom fonts, keyed by resource name, so each name is registered with the
		/// font system only once.
		/// </summary>
		static Dictionary<string, FontLibrary.FontInfo> FontResources = new Dictionary<string, FontLibrary.FontInfo>();
		/// <summary>
		/// Keeps each registered font's byte array referenced for as long as the class lives. The
		/// set compares arrays by reference, not by content.
		/// </summary>
		static HashSet<byte[]> FontBuffers = new HashSet<byte[]>();
		
		/// <summary>
		/// These add a native retain on top of the managed wrapper's, so the font and its data
		/// provider stay alive after the wrappers are released.
		/// </summary>
		[System.Runtime.InteropServices.DllImport ("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics")]
		extern static IntPtr CGFontRetain (IntPtr font);
	
		[System.Runtime.InteropServices.DllImport ("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics")]
		extern static IntPtr CGDataProviderRetain (IntPtr provider);
	
		static SessionController ()
		{
			// The order matters: ReadXcodeVersion and the data pack read XcodeAppRoot, and the
			// assembly index needs MonoTouchAssemblyRoot.
			XcodeAppRoot = TryGetXcodeAppRoot ("XCODE_APP_ROOT", "IOS_SIMULATOR_PLATFORM_RUNTIME_ROOT", "IPHONE_SIMULATOR_ROOT");
			XcodeDeveloperRoot = Path.Combine (XcodeAppRoot, "Contents", "Developer");
			MonoTouchAssemblyRoot = TryGetMonoTouchAssemblyRoot ("MONOTOUCH_ASSEMBLY_ROOT", "/Developer/MonoTouch/usr/lib/mono/2.1");

			SetScaleFactor();
			
			var family = PlatformInfo.Host.Name.ToDeviceFamily();
			Catalog.SelectXcodeVersion (ReadXcodeVersion (), family);

			try {
				gacAssemblyPaths = new Dictionary<AssemblyName,string> (Comparers.AssemblyName);
				// Subfolders are searched too. If enumeration fails partway, entries already found
				// are kept and the error is logged.
				foreach (var file in Directory.EnumerateFiles(MonoTouchAssemblyRoot, "*.dll", SearchOption.AllDirectories)) {
					try {
						var name = AssemblyName.GetAssemblyName (file);
						// When several files share an assembly name, the first one enumerated
						// wins. Files that are not readable assemblies are logged and skipped.
						if (!gacAssemblyPaths.ContainsKey(name))
							gacAssemblyPaths.Add (name, file);
					} catch {
						LoggingService.LogError ("Assembly '{0}' could not be loaded from the GAC", file);
					}
				}
			} catch (Exception ex) {
				LoggingService.LogError ("Couldn't enumerate GAC assemblies: ", ex);
			}

			// Resolves any assembly the runtime cannot find by looking its requested name up in
			// the index. Returning null lets other handlers, or the default failure, take over.
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) => {
				string path;
				if (gacAssemblyPaths.TryGetValue (new AssemblyName (e.Name), out path))
					return Assembly.LoadFile (path);
				return null;
			};
		}
		
		public SessionController (string id)
		{
			Version tmpVer;
			// IosVersion is null when the device's system version string does not parse.
			Session = new DesignSession (id) {
				IosVersion = Version.TryParse (UIDevice.CurrentDevice.SystemVersion, out tmpVer) ? tmpVer : null,
				XcodeVersion = ReadXcodeVersion (),
				DataPack = FetchExtraDataPack (DataPack.IosDesignerData),
				FontLibrary = FontLibrary,
				LocaleRegistry = GetLocaleRegistry (),
				DefaultPredefinedColors = GetDefaultPredefinedColors (),
				
				LoadedAssemblies = AppDomain.CurrentDomain.GetAssemblies().Select (a => Path.GetFileName (a.Location)).Where(a => !string.IsNullOrEmpty(a)).ToArray(),
			};
			ImageResources = new ImageResourceManager ();
			CustomClassManager = new CustomClassManager ();
		}
		
		public CustomClassManager CustomClassManager { get; private set; }
		
		/// <summary>
		/// AppleWatch targets get the WatchKit parser; every other device family gets the UIKit
		/// parser.
		/// </summary>
		ServerParser GetServerParser (DeviceFamily family)
		{
			if (family == DeviceFamily.AppleWatch)
				return new MonoTouch.Design.WatchKit.WatchKitParser ();
			return new UIKitParser ();
		}
		
		public DesignSession Session { get; private set; }
		public ImageResourceManager ImageResources { get; private set; }
		public ParseContext RootContext { get; private set; }
		
		/// <summary>
		/// Each resource is loaded from its raw bytes and symbols. Every type is offered to
		/// CustomClassManager, and its images are registered with ImageResources. A resource that
		/// fails is logged and the rest still load.
		/// </summary>
		public void LoadAssemblies (AssemblyResource[] resources)
		{
			// Dependencies are looked up through this name map, so one custom assembly can
			// reference another in the same batch.
			var nameMap = resources.ToLookup (a => new AssemblyName (a.Name), Comparers.AssemblyName);
			
			ResolveEventHandler handler = (s, e) => {
				// An unknown name yields an empty sequence from the lookup, so the handler falls
				// through and returns null. Candidates are tried in turn until one loads.
				foreach (var resource in nameMap [new AssemblyName (e.Name)]) {
					LoggingService.LogInfo ("  - Found a candidate to satisfy dependency `{0}'", e.Name);
					try {
						return Assembly.Load (resource.Content, resource.Symbols);
					} catch (Exception ex) {
						LoggingService.LogInfo ("  - That candidate failed to load: {0}", ex);
					}
				}
				LoggingService.LogWarning ("  - Could not resolve dependency `{0}'", e.Name);
				return null;
			};
			AppDomain.CurrentDomain.AssemblyResolve += handler;
			try {
				foreach (var resource in resources) {
					try {
						LoggingService.LogInfo ("Loading custom control assembly `{0}' ...", resource.Name);
						var asm = Assembly.Load (resource.Content, resource.Symbols);
						foreach (var cls in asm.GetTypes()) {
							var info = CustomClassManager.Add (cls);
							if (info != null)
								LoggingService.LogInfo ("    Loaded: {0} / {1}", info.ObjCTypeName, info.Type.FullName);
						}
						ImageResources.RegisterAssembly (asm);
						LoggingService.LogInfo ("Successfully loaded custom control assembly `{0}'", asm.FullName);
					} catch (Exception ex) {
						LoggingService.LogError ("Could not load custom control assembly `{0}': {1}", resource.Name, ex);
					}
				}
			} finally {
				// The handler is removed even if loading throws, so it only serves dependencies
				// during this call.
				AppDomain.CurrentDomain.AssemblyResolve -= handler;
			}
		}

		static UIWindow reusableWindow;

		/// <summary>
		/// Created lazily on first access, made key and visible, and then shared by every
		/// controller and parse context.
		/// </summary>
		public static UIWindow ReusableWindow {
			get {
				if (reusableWindow == null) {
					reusableWindow = new UIWindow ();
					reusableWindow.MakeKeyAndVisible ();
				}
				return reusableWindow;
			}
		}
		
		/// <summary>
		/// Clearing RootContext makes LoadXml build a fresh root context from this document,
		/// discarding the previous one.
		/// </summary>
		public object LoadFullXml (XElement xml, bool freezeMisplacements = false, string[] viewsToHide = null)
		{
			RootContext = null;
			return LoadXml (xml, freezeMisplacements, viewsToHide);
		}

		/// <summary>
		/// Needs a prior LoadFullXml, since it parses against RootContext. Each document replaces
		/// the top-level object with the same Id before any of them is loaded.
		/// </summary>
		public object [] LoadOptimisedXml (XElement [] xml, bool freezeMisplacements = false, string[] viewsToHide = null)
		{
			IEnumerable<ModelObject> documents = xml.Select (e => new Parser ().Parse (e, RootContext.TargetRuntime)).ToArray ();

			foreach (var doc in documents)
				RootContext.Storyboard.ReplaceToplevelById (doc.Id, doc);

			// For storyboards, documents are loaded in segue order so that scenes are set up
			// before the ones that depend on them.
			if (RootContext.Storyboard is Storyboard storyboard)
				documents = ModelObjectSorter.SortBySegue (documents, storyboard);

			// The results are re-sorted by their element's position in the input array, so callers
			// get them back in the order they passed them in.
			return documents.Select (m => LoadXml (m.Element, freezeMisplacements, viewsToHide)).OrderBy (t => Array.IndexOf (xml, ((ModelObject)t).Element)).ToArray ();
		}

		object LoadXml (XElement xml, string[] viewsToHide = null)
		{
			return LoadXml (xml, false, viewsToHide);
		}

		/// <summary>
		/// The first call becomes the root context. Later calls parse a child of RootContext,
		/// marked IsRoot. After parsing, views whose frames disagree with their constraints are
		/// updated, and the document is parsed again if any frame changed.
		/// </summary>
		object LoadXml (XElement xml, bool freezeMisplacements, string[] viewsToHide = null)
		{
			object ret = null;

			ParseContext ctx;
			if (RootContext == null) {
				RootContext = ctx = CreateParseContext (xml, viewsToHide);
			} else {
				ctx = new ParseContext (RootContext, xml, null, viewsToHide) { IsRoot = true };
			}
			ctx.Cache.Clear ();

			ret = LoadXmlCore (ctx);

			// Set boolean to true when the content of ret is modified by UpdateFrameFromConstraints.
			bool retWasModified = false;
			var model = (ModelObject)ret;
			var sizeClass = model.CurrentSizeClass;
			foreach (var proxiedView in model.WalkChildren ().OfType<ProxiedView> ()) {
				var variation = proxiedView.GetVariation (sizeClass);
				var elem = sizeClass == SizeClass.Any ? proxiedView.Element :  variation;
				// Views the document already marks as misplaced are left alone, so their frames
				// stay as stored.
				if (elem != null && elem.AttributeOrDefault ("misplaced", false))
					continue;

				// Without freezing, views are only repositioned when a specific size class is
				// active and its variation has no explicit frame.
				if (!freezeMisplacements) {
					if (sizeClass == SizeClass.Any)
						continue;
					if (variation != null && variation.GetRect ("frame").HasValue)
						continue;
				}
				
				// Any single view reporting a change triggers the re-parse below.
				retWasModified |= proxiedView.UpdateFrameFromConstraints ();
			}
			
			if (retWasModified) {
				LoggingService.LogInfo ("Fixing misplaced elements");
				
				// A fresh context is needed because the first parse's model reflects the old
				// frames.
				ctx = new ParseContext (RootContext, xml, null, viewsToHide) { IsRoot = true };
				ctx.Cache.Clear ();

				ret = LoadXmlCore (ctx);
			}
			
			var mo = ret as ModelObject;
			// In a xib, every loaded object except the document itself replaces its top-level
			// entry. In a storyboard, only scenes do.
			if ((RootContext.Storyboard is Xib && !(mo is IosDocument)) ||
			    (RootContext.Storyboard is Storyboard && mo is Scene))
			{
				RootContext.Storyboard.ReplaceToplevelById (mo.Id, mo);
			}
			
			return ret;
		}

		/// <summary>
		/// Uses a throwaway root context built from documentContext. It does not touch RootContext,
		/// so it cannot disturb the main loaded document.
		/// </summary>
		public object LoadBatchedXml (XElement documentContext, XElement xml, string [] viewsToHide = null)
		{
			var rootContext = CreateParseContext (documentContext);
			
			var ctx = new ParseContext (rootContext, xml, null, viewsToHide) { IsRoot = true };
			ctx.Cache.Clear ();

			var ret = LoadXmlCore (ctx);

			// The result is detached from the temporary storyboard so it holds no reference to
			// that context.
			if (ret is ModelObject && ((ModelObject)ret).Parent == rootContext.Storyboard)
				((ModelObject)ret).Parent = null;
			return ret;
		}

		object LoadXmlCore (ParseContext ctx)
		{
			// Makes this controller's image resources the ones used while parsing.
			ImageResources.SetCurrent ();
			
			var ret = GetServerParser (ctx.TargetRuntime).Parse (ctx);
			// When the parser set a model object on the context, that object is returned in place
			// of the parser's own result.
			if (ctx.ModelObject != null)
				ret = ctx.ModelObject;
			
			return ret;
		}
		
		/// <summary>
		/// Bitmaps are decoded, scaled to the requested size and stored under their resource name.
		/// Fonts are registered. A bitmap that fails to decode or scale is logged and skipped;
		/// other resource types are ignored.
		/// </summary>
		public void PostResources (params ImageResource[] entries)
		{
			foreach (var resEntry in entries) {
				if (resEntry.Type == ImageResource.ResourceType.Bitmap) {
					NSData data = NSData.FromArray (resEntry.Content);
					var image = UIImage.LoadFromData (data);
					if (image == null) {
						LoggingService.LogError ("Could not load image resource '{0}'", resEntry.ResourceName);
						continue;
					}
					image = image.Scale (resEntry.Size);
					if (image == null) {
						LoggingService.LogError ("Could not scale image resource '{0}' to size '{1}'", resEntry.ResourceName, resEntry.Size);
						continue;
					}
					
					ImageResources.SetImage (resEntry.ResourceName, image);
				} else if (resEntry.Type == ImageResource.ResourceType.Font) {
					RegisterCustomFont (resEntry.Content, resEntry.ResourceName);
				}
			}
		}
		
		/// <summary>
		/// Attaches this controller, its custom class manager and the shared window to the new
		/// context.
		/// </summary>
		ParseContext CreateParseContext (XElement document, string[] viewsToHide = null)
		{
			var context = ParseContext.CreateRenderingContext (document, GetServerParser, viewsToHide);
			context.Controller = this;
			context.CustomClassManager = CustomClassManager;
			context.Window = ReusableWindow;
			return context;
		}
		
		static Version cachedXcodeVersion;
		/// <summary>
		/// The first result is cached for the process lifetime. A read failure caches 0.0, so the
		/// read is never retried.
		/// </summary>
		public static Version ReadXcodeVersion ()
		{
			if (cachedXcodeVersion == null) {
				try {
					cachedXcodeVersion = DesignSession.ReadXcodeVersion (XcodeAppRoot);
				} catch (Exception ex) {
					LoggingService.LogError ("Could not parse the Info.plist containing the Xcode version:", ex);
					cachedXcodeVersion = new Version(0, 0);
				}
			}
			return cachedXcodeVersion;
		}
		
		static DataPackEntry[] cachedDataPack;
		/// <summary>
		/// Built on the first call only; later calls return the cached array whatever directories
		/// they pass. Each entry is a (minimum Xcode version, path under Contents) pair.
		/// </summary>
		static DataPackEntry[] FetchExtraDataPack (Tuple<Version,string>[] directories)
		{
			
			if (cachedDataPack == null) {
				var extraEntries = new List<DataPackEntry> ();
				
				// The empty string excludes files with no extension.
				var exceptions = new HashSet<string> (new [] { ".pdf", ".nib", ".lproj", ".tiff", ".png", ".icns", string.Empty });
				
				var version = ReadXcodeVersion ();
				foreach (var dir in directories) {
					// For example, with Xcode 9.0 an entry requiring 10.0 is skipped.
					if (version < dir.Item1)
						continue;
					var directory = Path.Combine (XcodeAppRoot, "Contents", dir.Item2);
					if (!Directory.Exists (directory)) {
						LoggingService.LogWarning ("Error fetching extra data pack from Xcode {0} at ({1})", version, directory);
					} else {
						// Only files directly in the directory are read, not files in subfolders,
						// and each is read fully into memory.
						extraEntries.AddRange (Directory.EnumerateFiles (directory)
							.Where (f => !exceptions.Contains (Path.GetExtension (f)))
							.Select (f => new DataPackEntry {
								Filename = Path.GetFileName (f),
								Content = File.ReadAllBytes (f)
							}));
					}
				}
				cachedDataPack = extraEntries.ToArray ();
			}
			return cachedDataPack;
		}
		
		/// <summary>
		/// Registers the font data with the font manager. It then tries the CGFont's full name as a
		/// UIKit family name, and if that finds no styles, the PostScript name. If neither finds
		/// styles, it returns null.
		/// </summary>
		static FontLibrary.FontInfo RegisterFontAndGetFontInfo (byte[] data)
		{
			var provider = new CGDataProvider (data, 0, data.Length);
			CGDataProviderRetain (provider.Handle);
			var cgFont = CGFont.CreateFromProvider (provider);
			CGFontRetain (cgFont.Handle);
			
			NSError error = null;
			var success = CTFontManager.RegisterGraphicsFont (cgFont, out error);
			// A failure that comes without an NSError is not treated as fatal, and the family
			// lookup still runs.
			if (!success && error != null) {
				LoggingService.LogError ("Error loading custom font: {0}", error.LocalizedDescription);
				return null;
			}

			var fontInfo = new FontLibrary.FontInfo ();
			fontInfo.FontFamily = cgFont.FullName;
			fontInfo.AvailableStyles = UIFont.FontNamesForFamilyName (fontInfo.FontFamily);
			
			if (fontInfo.AvailableStyles.Any ()) {
				return fontInfo;
			}
			
			fontInfo.AvailableStyles = UIFont.FontNamesForFamilyName (cgFont.PostScriptName);
			if (fontInfo.AvailableStyles.Any ()) {
				fontInfo.FontFamily = cgFont.PostScriptName;
				return fontInfo;
			}
	
			return null;
		}
		
		FontLibrary.SystemFontInfo SystemFont (string name, UIFont font, DeviceFamily [] devices)
		{
			return new FontLibrary.SystemFontInfo {
				Name = name,
				FontFamily = font.FamilyName,
				FontStyles = GetSystemFontStyles (name),
				SupportedDevices = devices,
			};
		}
		
		/// <summary>
		/// Fonts other than "System" offer only Regular. "System" offers the UIFontWeight names on
		/// watchOS, tvOS and iOS 8.2 or later.
		/// </summary>
		string [] GetSystemFontStyles (string name)
		{
			if (name != "System")
				return new [] { "Regular" };
			
			if (ServerParser.IsWatchOS || ServerParser.IsTVOS || ServerParser.AtLeastiOS82) {
				return Enum.GetNames (typeof (UIFontWeight)).Except ("Bold").ToArray ();
			}
			return new [] { "Regular" };
		}
		
		/// <summary>
		/// A name already in FontResources is not registered again. Either way, the font is merged
		/// into FontLibrary.UserFonts, and Distinct keeps repeated posts from adding duplicates.
		/// </summary>
		void RegisterCustomFont (byte [] data, string name)
		{
			try {
				if (!FontResources.ContainsKey (name)) {
					var fi = RegisterFontAndGetFontInfo (data);
					if (fi != null) {
						FontBuffers.Add (data);
						FontResources.Add (name, fi);
					} else
						LoggingService.LogError ("Custom font '{0}' could not be loaded", name);
				}
				
				var original = FontLibrary.UserFonts;
				FontLibrary.UserFonts = original.Concat (new [] { FontResources [name] }).Distinct ().ToArray ();
			} catch {
				LoggingService.LogError ("Custom font '{0}' could not be loaded", name);
			}

		}
		
		FontLibrary cachedFonts;
		static SerializableDictionary<string> cachedLocales;
		
		/// <summary>
		/// Built once and shared: the locale identifiers, sorted, each paired with its display name
		/// in the system locale.
		/// </summary>
		static SerializableDictionary<string> GetLocaleRegistry ()
		{
			if (cachedLocales == null) {
				cachedLocales = new SerializableDictionary<string> ();
				
				var localeIds = NSLocale.AvailableLocaleIdentifiers;
				Array.Sort (localeIds);
				foreach (var id in localeIds)
					cachedLocales.Add (id, NSLocale.SystemLocale.GetIdentifierDisplayName (id));
			}
			return cachedLocales;
		}

		/// <summary>
		/// The first six entries carry a UIKit color name; the last five have a null name and only
		/// a display label.
		/// </summary>
		static PredefinedColor[] GetDefaultPredefinedColors ()
		{
			return new [] {
				PredefinedColor.New ("darkTextColor", "Dark text color", UIColorConverter.ColorToString (UIColor.DarkTextColor, true)),
				PredefinedColor.New ("lightTextColor", "Light text color", UIColorConverter.ColorToString (UIColor.LightTextColor, true)),
				PredefinedColor.New ("groupTableViewBackgroundColor", "Group TableView Background color", UIColorConverter.ColorToString (UIColor.GroupTableViewBackgroundColor, true)),
				PredefinedColor.New ("tableCellGroupedBackgroundColor", "Table Cell Grouped Background color", UIColorConverter.ColorToString (UIColor.GroupTableViewBackgroundColor, true)),
				PredefinedColor.New ("scrollViewTexturedBackgroundColor", "Scrollview Textured Background color", UIColorConverter.ColorToString (UIColor.FromRGB ((nfloat)0.43f, (nfloat)0.44f, (nfloat)0.47f), false)),
				PredefinedColor.New ("viewFlipsideBackgroundColor", "View flipside Background color", UIColorConverter.ColorToString (UIColor.FromRGB ((nfloat).09f, (nfloat).09f, (nfloat).11f), false)),

				PredefinedColor.New (null, "Black Color", UIColorConverter.ColorToString (UIColor.Black, true)),
				PredefinedColor.New (null, "Dark Gray Color", UIColorConverter.ColorToString (UIColor.DarkGray, true)),
				PredefinedColor.New (null, "Light Gray Color", UIColorConverter.ColorToString (UIColor.LightGray, true)),
				PredefinedColor.New (null, "White Color", UIColorConverter.ColorToString (UIColor.White, true)),
				PredefinedColor.New (null, "Clear Color", UIColorConverter.ColorToString (UIColor.Clear, true))
			};
		}
	}
}
