// Stand-in for Xamarin.Forms' iOS platform services (the iOS platform layer is not served for this target): plain behaviour only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using UIKit;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.iOS
{
	class IOSPlatformServices : IPlatformServices
	{
		static readonly NSObject mainThread = new NSObject ();
		static readonly HttpClient http = new HttpClient ();
		static readonly HashSet<Timer> timers = new HashSet<Timer> ();

		public bool IsInvokeRequired {
			get { return false; }
		}

		public string RuntimePlatform {
			get { return Device.iOS; }
		}

		/// <summary>
		/// Always Light in this stub, whereas Xamarin.Forms on iOS reads the light or dark style
		/// from the device's traits.
		/// </summary>
		public OSAppTheme RequestedTheme {
			get { return OSAppTheme.Light; }
		}

		/// <summary>
		/// Runs the action at once on the caller's thread, and IsInvokeRequired is always false,
		/// whereas Xamarin.Forms on iOS checks for the main thread and posts the action to it.
		/// </summary>
		public void BeginInvokeOnMainThread (Action action)
		{
			action ();
		}

		internal static void QueueOnMainThread (Action action)
		{
			mainThread.BeginInvokeOnMainThread (action);
		}

		public Ticker CreateTicker ()
		{
			return new IOSTicker ();
		}

		public Assembly [] GetAssemblies ()
		{
			return AppDomain.CurrentDomain.GetAssemblies ();
		}

		public string GetHash (string input)
		{
			return Convert.ToHexString (MD5.HashData (Encoding.UTF8.GetBytes (input))).ToLowerInvariant ();
		}

		public string GetMD5Hash (string input)
		{
			return GetHash (input);
		}

		// The sizes of the iOS system fonts, in points.
		public double GetNamedSize (NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size) {
			case NamedSize.Default:
				return typeof (Button).IsAssignableFrom (targetElementType) ? 15 : 17;
			case NamedSize.Micro:
			case NamedSize.Caption:
				return 12;
			case NamedSize.Small:
				return 14;
			case NamedSize.Large:
			case NamedSize.Subtitle:
				return 22;
			case NamedSize.Title:
				return 28;
			default:
				return 17;
			}
		}

		public Color GetNamedColor (string name)
		{
			return Color.Default;
		}

		// Text elements ask for their text's size in their font (plus the label's padding); other
		// native controls have no size of their own here.
		public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint)
		{
			var fontElement = view as IFontElement;
			var text = GetText (view);
			if (fontElement == null || text == null)
				return new SizeRequest (Size.Zero);

			var padding = (view as Label)?.Padding ?? default (Thickness);
			var constraint = new CGSize (Limit (widthConstraint - padding.HorizontalThickness), Limit (heightConstraint - padding.VerticalThickness));
			var font = UIFont.SystemFontOfSize ((nfloat)fontElement.FontSize);
			var size = UIStringDrawing.StringSize (new NSString (text), font, constraint);
			return new SizeRequest (new Size (Math.Ceiling ((double)size.Width) + padding.HorizontalThickness, Math.Ceiling ((double)size.Height) + padding.VerticalThickness));
		}

		static string GetText (VisualElement view)
		{
			if (view is Label label)
				return label.FormattedText?.ToString () ?? label.Text ?? "";
			if (view is Button button)
				return button.Text ?? "";
			if (view is InputView input)
				return !String.IsNullOrEmpty (input.Text) ? input.Text : !String.IsNullOrEmpty (input.Placeholder) ? input.Placeholder : " ";
			return null;
		}

		static nfloat Limit (double constraint)
		{
			return (nfloat)Math.Max (0, Math.Min (constraint, 100000));
		}

		public Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken)
		{
			return http.GetStreamAsync (uri, cancellationToken);
		}

		/// <summary>
		/// Throws in this stub, whereas Xamarin.Forms on iOS returns isolated storage for the app;
		/// OpenUriAction likewise throws instead of asking UIApplication to open the URI.
		/// </summary>
		public IIsolatedStorageFile GetUserStoreForApplication ()
		{
			throw new NotSupportedException ("The previewer has no application storage.");
		}

		public void OpenUriAction (Uri uri)
		{
			throw new NotSupportedException ("The previewer does not open URIs.");
		}

		public void QuitApplication ()
		{
			throw new NotSupportedException ("The previewer cannot be quit by the previewed page.");
		}

		public void StartTimer (TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer (_ => QueueOnMainThread (() => {
				lock (timers)
					if (!timers.Contains (timer))
						return;
				if (!callback ())
					lock (timers)
						if (timers.Remove (timer))
							timer.Dispose ();
			}));
			lock (timers)
				timers.Add (timer);
			timer.Change (interval, interval);
		}

		class IOSTicker : Ticker
		{
			Timer timer;

			protected override void EnableTimer ()
			{
				timer = new Timer (_ => QueueOnMainThread (() => SendSignals ()), null, 0, 16);
			}

			protected override void DisableTimer ()
			{
				timer?.Dispose ();
				timer = null;
			}
		}
	}
}
