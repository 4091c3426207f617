/*
 * Receives serialized command requests, routes each one by verb and path prefix to a handler, and
 * sends the handler's result back as a status-coded response. Handlers create design sessions,
 * load XML or assemblies, post resources, render XAML or convert documents. Create picks a
 * concrete listener from environment variables, and that listener calls HandleRequestOnMainThread.
 * The request is then handled on the main thread: it builds a Router, registers the fixed routes
 * plus four routes for every session in the shared, locked sessions dictionary, and lets the
 * Router's Dispose send the recorded response. RequestContext owns one shared, locked
 * BinaryFormatter whose binder limits which types a request may contain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Net.Sockets;
using System.Drawing;
using Xamarin.Forms.Previewer;
using Xamarin.Designer;
using MonoTouch.Design.XamlViewer;
using UIKit;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MonoTouch.Design.Server.Commands;

namespace MonoTouch.Design.Server
{
	abstract class RequestContext : IRequestContext
	{
		/// <summary>
		/// One formatter instance is shared by every context and by both reading and writing, so
		/// each Deserialize and Serialize call below takes a lock on it.
		/// </summary>
		static readonly BinaryFormatter serializer = new BinaryFormatter { Binder = new RequestBinder () };

		public CommandRequest Request { get; private set; }

		protected void DeserializeRequest (Stream stream)
		{
			lock (serializer)
				Request = (CommandRequest)serializer.Deserialize (stream);
		}

		protected void SerializeResponse (Stream stream, CommandResponse untypedResponse)
		{
			if (untypedResponse is CommandResponse<object []>) {
				var response = (CommandResponse<object []>)untypedResponse;
				// We need to temporarily unparent each ModelObject before we attempt to serialize it.
				// We don't serialize the Parent property because it's cyclic.
				var parents = new Queue<ModelObject> ();
				// Parents are queued in payload order, and the finally block walks the same OfType
				// sequence to restore them, so the payload must not change in between or parents
				// would go back to the wrong objects.
				foreach (var obj in response.Payload.OfType<ModelObject> ()) {
					parents.Enqueue (obj.Parent);
					obj.Parent = null;
				}
				// Restoring in finally means the model objects get their parents back even if
				// serialization throws.
				try {
					lock (serializer)
						serializer.Serialize (stream, response);
				} finally {
					foreach (var obj in response.Payload.OfType<ModelObject> ())
						obj.Parent = parents.Dequeue ();
				}
			} else {
				lock (serializer)
					serializer.Serialize (stream, untypedResponse);
			}
		}

		public abstract void SendResponse (CommandResponse response);

		/// <summary>
		/// Binds only the types that a request carries (the commands with their parameters and
		/// payloads), so a request cannot make the formatter build any other object.
		/// </summary>
		class RequestBinder : SerializationBinder
		{
			/// <summary>
			/// Generic types are checked by their definition, so Dictionary&lt;string, string&gt;
			/// passes because Dictionary&lt;,&gt; and string are both listed. The comparer type is
			/// looked up by name with Type.GetType.
			/// </summary>
			static readonly Type [] expected = {
				typeof (CommandRequest), typeof (CommandRequest<>), typeof (RequestVerb), typeof (XamlRenderInfo), typeof (SizeF),
				typeof (ImageResource), typeof (ImageResource.ResourceType), typeof (AssemblyResource), typeof (string), typeof (byte),
				typeof (Dictionary<,>), typeof (KeyValuePair<,>), Type.GetType ("System.Collections.Generic.GenericEqualityComparer`1"),
			};

			public override Type BindToType (string assemblyName, string typeName)
			{
				// Passing true makes an unresolvable name throw instead of returning null, so
				// IsExpected never sees null.
				var type = Type.GetType (typeName + ", " + assemblyName, true);
				if (!IsExpected (type))
					throw new SerializationException ("A request cannot carry " + type);
				return type;
			}

			/// <summary>
			/// Example: KeyValuePair&lt;string, byte[]&gt; passes because KeyValuePair&lt;,&gt; is
			/// listed, string is listed, and byte[] reduces to its element type byte; a generic
			/// whose definition is listed but has one unlisted argument is rejected.
			/// </summary>
			static bool IsExpected (Type type)
			{
				if (type.IsArray)
					return IsExpected (type.GetElementType ());
				if (type.IsGenericType)
					return expected.Contains (type.GetGenericTypeDefinition ()) && type.GetGenericArguments ().All (IsExpected);
				return expected.Contains (type);
			}
		}
	}

	public abstract class CommandListener
	{
		Dictionary<string, SessionController> sessions = new Dictionary<string, SessionController> ();

		public abstract void Listen ();
		public event EventHandler AssembliesLoaded;

		static bool UseHttpListener {
			get {
				// Since we used to end up with stale binaries in our bundles, let's search up the tree
				var currentDirectory = Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData);
				while (!String.IsNullOrEmpty (currentDirectory)) {
					if (File.Exists (Path.Combine (currentDirectory, "xamarin-ios-designer-enable-http")))
						return true;
					currentDirectory = Path.GetDirectoryName (currentDirectory);
				}

				return false;
			}
		}

		public static CommandListener Create ()
		{
			// UNIX_PORT wins over HTTP_PORT. With neither set, the marker file selects HTTP on
			// port 8085; otherwise null is returned and the caller must cope with it.
			var port = Environment.GetEnvironmentVariable ("UNIX_PORT");
			if (port != null)
				return new UnixCommandListener (port);
			port = Environment.GetEnvironmentVariable ("HTTP_PORT");
			if (port == null) {
				if (UseHttpListener) {
					port = "8085";
				} else {
					LoggingService.LogError ("You must specify either the `UNIX_PORT` or `HTTP_PORT` environment variable to launch the renderer");
					return null;
				}
			}
			return new HttpCommandListener (port);
		}

		protected void HandleRequestOnMainThread (IRequestContext ctx)
		{
			// Route handlers call instance methods that must run on the main thread (see
			// RenderXaml), so every request is marshalled there.
			NativeExtensions.SafeInvokeOnMainThread (() => HandleRequest (ctx));
		}

		void HandleRequest (IRequestContext ctx)
		{
			// The using block makes Router.Dispose send the response only after all routes have
			// been tried.
			using (var router = new Router (ctx)) {
				router.Route<DesignSession> (RequestVerb.GET, "/1/session", CreateSession);
				router.Route<string> (RequestVerb.POST, "/1/convert", ConvertXml);


				// Unfortunately, this needs to be a closure
				lock (sessions) {
					// Session routes are rebuilt on every request from the current dictionary, so
					// a session added by CreateSession is routable from the next request on.
					foreach (var kvp in sessions) {
						router.Route<SessionController, object []> (RequestVerb.POST, String.Format ("/1/session/{0}/xml", kvp.Key), LoadXml, kvp.Value);
						router.Route<SessionController, FontLibrary.FontInfo []> (RequestVerb.POST, String.Format ("/1/session/{0}/resources", kvp.Key), PostResources, kvp.Value);
						router.Route<SessionController, SerializableDictionary<CustomClassInfo>> (RequestVerb.POST, String.Format ("/1/session/{0}/assembly", kvp.Key), LoadAssembly, kvp.Value);
						router.Route<SessionController, RenderData> (RequestVerb.POST, String.Format ("/1/session/{0}/xaml", kvp.Key), RenderXaml, kvp.Value);
					}
				}

				// Reached only when no route matched both the verb and the path prefix.
				if (!router.RouteFound) {
					LoggingService.LogError ("Unrecognized request: {0} {1}", ctx.Request.Verb, ctx.Request.Path);
					router.ErrorResponse (404, String.Format ("Couldn't {0} {1}", ctx.Request.Verb, ctx.Request.Path));
				}
			}
		}

		/// <summary>
		/// Routes a request to @path, calling @action if the HTTP verb matches
		/// the given @method
		/// </summary>
		class Router : IDisposable
		{
			IRequestContext ctx;
			CommandResponse response;

			public Router (IRequestContext ctx)
			{
				this.ctx = ctx;
			}

			public bool RouteFound { get; private set; }

			/// <summary>
			/// The session-less overload passes null as the session, which handlers receive as an
			/// unused object.
			/// </summary>
			public void Route<TReturn> (RequestVerb method, string path, Func<CommandRequest, object, TReturn> action) where TReturn : class
			{
				Route<object, TReturn> (method, path, action, null);
			}

			public void Route<TSession, TReturn> (RequestVerb method, string path, Func<CommandRequest, TSession, TReturn> action, TSession session)
				where TSession : class
				where TReturn : class
			{
				// Matching is by prefix, so more than one route can match a request; each matching
				// route runs its action, and the last response set is the one sent.
				if (ctx.Request.Verb != method)
					return;
				if (!ctx.Request.Path.StartsWith (path))
					return;

				try {
					// Set before the action runs, so a handler that throws still counts as found
					// and produces an error response instead of a 404.
					RouteFound = true;

					var payload = action (ctx.Request, session);
					// A null payload becomes a 204 with no body; anything else becomes a 200
					// carrying the typed payload.
					if (payload != null) {
						response = new CommandResponse<TReturn> {
							ContentType = "application/octet-stream",
							Status = 200,
							Payload = payload,
						};
					} else {
						response = new CommandResponse {
							Status = 204,
						};
					}
				}
				catch (HttpException ex) {
					ErrorResponse (ex.StatusCode, ex.Message);
				}
				catch (IPhoneDesignerException ex) {
					ErrorResponse ((int)ex.StatusCode, ex.Message);
				}
				catch (Exception ex) {
					LoggingService.LogError ("UNHANDLED EXCEPTION:", ex);
					ExceptionResponse (500, ex);
				}
			}

			public void ErrorResponse (int code, string message)
			{
				// The message travels both as the string payload and inside the wrapped exception.
				response = new CommandResponse<string> {
					Status = code,
					Exception = new ProxiedException (new ApplicationException (message)),
					Payload = message,
				};
			}

			public void ExceptionResponse (int code, Exception e)
			{
				response = new CommandResponse {
					Status = code,
					Exception = new ProxiedException (e),
				};
			}

			public void Dispose ()
			{
				// A failure while sending is swallowed, so Dispose never throws out of
				// HandleRequest.
				try {
					if (response != null)
						ctx.SendResponse (response);
				} catch {
					// Nothing to do
				}
			}
		}

		DesignSession CreateSession (CommandRequest request, object unused)
		{
			lock (sessions) {
				string guid;
				// A new GUID is drawn until it is not already a key, which keeps session keys
				// unique.
				do {
					guid = Guid.NewGuid ().ToString ();
				} while (sessions.ContainsKey (guid));

				var sessionController = new SessionController (guid);
				sessions.Add (guid, sessionController);
				return sessionController.Session;
			}
		}

		RenderData RenderXaml (CommandRequest untypedRequest, SessionController controller)
		{
			// We *must* call these instance methods on the main thread
			// Do it here, since this is the only method that needs it
			controller.ImageResources.DuplicateImages = true;
			controller.ImageResources.SetCurrent ();

			var req = (CommandRequest<XamlRenderInfo>)untypedRequest;
			try {
				var info = req.Payload;

				Renderer.ScaleFactor = info.ContentScale;
				// Sizes arrive in pixels and are divided by ContentScale to get points, e.g.
				// 640x1136 at scale 2 becomes 320x568.
				var sizesInPoints = info.Sizes.Select (s => new SizeF (s.Width / info.ContentScale, s.Height / info.ContentScale));
				var renderings = XamlToPng.RenderXamls (info.Xaml, sizesInPoints.ToArray ());
				return new RenderData (renderings);
			} catch (XamarinFormsTooOldException) {
				return new RenderData {
					XamarinFormsTooOld = true,
				};
			} catch (LoadXamlException ex){
				return new RenderData (new ProxiedException (ex.InnerException));
			}
			catch (Exception ex) {
				return new RenderData (new ProxiedException (ex));
			}
		}

		object [] LoadXml (CommandRequest untypedRequest, SessionController controller)
		{
			var req = untypedRequest as CommandRequest<string>;
			if (req == null) {
				LoggingService.LogError ("Invalid request: {0}", req);
				throw new HttpException (400, "Bad request");
			}

			// GTK seems to send us an invalid request lately
			string [] viewsToHide = null;
			// The comma list drops empty entries, so "a,,b" gives the two names a and b.
			if (req.Parameters != null && req.Parameters.ContainsKey ("viewstohide"))
				viewsToHide = req.Parameters ["viewstohide"].Split (new [] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			XElement xml;
			try {
				xml = XDocument.Parse (req.Payload).Root;
			} catch (XmlException ex) {
				LoggingService.LogError ("Invalid XML posted to LoadXml:", ex);
				throw new HttpException (400, "Bad request");
			}
			if (xml.Name == "render") {
				object[] result = null;

				// Allow us to receive a batch of changed documents for reloading
				var batchXml = xml.Element ("batch");
				// A batch takes precedence over full and optimised loads. The first child of
				// documentContext is the pivot for every batch element, giving one result per
				// element.
				if (batchXml != null) {
					// The document context is required to provide pivot points into the documents that actually changed
					// as these documents may not make valid stand-alone XAML, hence will not load correctly if treated as
					// a full load
					var documentContext = xml.Element ("documentContext").Elements ().First ();

					var before = DateTime.Now;

					result = batchXml.Elements ().Select ((XElement e) => controller.LoadBatchedXml (documentContext, e, viewsToHide)).ToArray ();

					LoggingService.LogInfo ("Performed batched reload in {0}ms", (int)(DateTime.Now - before).TotalMilliseconds);

					return result;
				}

				// Otherwise, handle non-batched loading (which supports optimised and full loads)
				var fullXml = xml.Element ("full");
				var optimisedXml = xml.Element ("optimised");
				// bool.Parse throws when the attribute is missing or not a boolean, and the Router
				// turns that into a 500.
				bool xamarinFreezeMisplacements = bool.Parse ((string) xml.Attribute ("xamarin-freeze-misplacements"));

				// We only know how to do a full load when the page isn't initialized
				if (fullXml == null && controller.RootContext == null)
					throw new PartialReloadFailedException ();

				if (fullXml != null) {
					var before = DateTime.Now;

					// Single requires the full element to have exactly one child.
					result = new object [] { controller.LoadFullXml (fullXml.Elements ().Single (), xamarinFreezeMisplacements, viewsToHide) };

					LoggingService.LogInfo ("Reloaded full xml in {0}ms", (int)(DateTime.Now - before).TotalMilliseconds);
				}

				// If both full and optimised are present, the optimised result replaces the full
				// one.
				if (optimisedXml != null) {
					var before = DateTime.Now;
					try {
						result = controller.LoadOptimisedXml (optimisedXml.Elements ().ToArray (), xamarinFreezeMisplacements, viewsToHide);
					} catch (Exception e) {
						LoggingService.LogError ("An error occurred during optimised reloading", e);
						throw new PartialReloadFailedException ("An error occurred during optimised reloading");
					}
					LoggingService.LogInfo ("Reloaded partial xml in {0}ms", (int)(DateTime.Now - before).TotalMilliseconds);
				}

				// A root other than render, or a render with neither full nor optimised, falls
				// through to NotSupportedException.
				if (result != null)
					return result;
			}

			// This shouldn't happen unless we've deliberately not updated the client with a new API format
			throw new NotSupportedException ("Invalid render command sent to the server");
		}

		FontLibrary.FontInfo [] PostResources (CommandRequest untypedRequest, SessionController controller)
		{
			var req = untypedRequest as CommandRequest<ImageResource []>;
			if (req == null) {
				LoggingService.LogError ("Invalid request: {0}", req);
				throw new HttpException (400, "Bad request");
			}

			controller.PostResources (req.Payload);
			// The user font list is read after the posted resources are applied.
			return controller.FontLibrary.UserFonts;
		}

		SerializableDictionary<CustomClassInfo> LoadAssembly (CommandRequest untypedRequest, SessionController controller)
		{
			var req = untypedRequest as CommandRequest<AssemblyResource []>;
			if (req == null) {
				LoggingService.LogError ("Invalid request: {0}", req);
				throw new HttpException (400, "Bad request");
			}

			controller.LoadAssemblies (req.Payload);

			// Forms resets the Registrar assembly lists every time we call Forms.Init, and it really only
			// needs to be done once. SessionController asks in its ctor (which happens when the user loads a
			// XAML file, which happens after the initial round of assembly loading) if the registrar needs to
			// be reset.
			XamlToPng.RefreshXamarinFormsRegistrar ();

			return controller.CustomClassManager.Classes;
		}

		string ConvertXml (CommandRequest untypedRequest, object unused)
		{
			var req = untypedRequest as CommandRequest<string>;
			if (req == null) {
				LoggingService.LogError ("Invalid request: {0}", req);
				throw new HttpException (400, "Bad request");
			}
			var str = req.Payload;

			XElement xml;
			try {
				xml = XDocument.Parse (str).Root;
			} catch (XmlException ex) {
				LoggingService.LogError ("Invalid XML posted to ConvertXml:", ex);
				throw new HttpException (400, "Bad request");
			}

			string fromType;
			Type formatType;
			FileFormat format;
			// "from" names a FileFormat subclass by type name. If it is missing, cannot be
			// resolved, or is not a FileFormat, the format is detected from the parsed XML
			// instead.
			if (req.Parameters != null && req.Parameters.TryGetValue ("from", out fromType) &&
				((formatType = Type.GetType (fromType)) != null) && typeof (FileFormat).IsAssignableFrom (formatType))
				format = (FileFormat)Activator.CreateInstance (formatType);
			else
				format = FileFormat.GetFormat (xml);

			// The XML was parsed before this point even when "from" is given, so malformed input
			// always gets a 400 before any conversion runs.
			return format.TryConvert (Path.Combine (SessionController.XcodeDeveloperRoot, "usr", "bin", "ibtool"), str);
		}

		/// <summary>
		/// Thrown by handlers to pick the response status; Router.Route catches it and turns
		/// StatusCode and Message into an error response.
		/// </summary>
		class HttpException : Exception
		{
			public HttpException (int statusCode, string message)
				: base (message)
			{
				StatusCode = statusCode;
			}

			public int StatusCode { get; private set; }
		}
	}
}
