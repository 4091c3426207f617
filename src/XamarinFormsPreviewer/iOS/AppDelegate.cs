/*
 * iOS application delegate for the previewer app. At launch it creates a CommandListener and
 * starts it listening. It then builds a full-screen window whose root is an empty UIViewController
 * and makes that window key and visible. FinishedLaunching returns true to let the launch
 * continue. The class also holds a sample Xamarin.Forms page as a XAML string constant.
 */
using Foundation;
using UIKit;
using MonoTouch.Design.Server;
using System;

namespace XamarinFormsPreviewer.iOS
{
    [Register ("AppDelegate")]
    public class AppDelegate : UIApplicationDelegate
    {
        /// <summary>
        /// Kept in a field so the listener stays referenced after FinishedLaunching returns.
        /// </summary>
        private CommandListener listener;

        public AppDelegate() { }

		public override UIWindow Window { get; set; }

        public override bool FinishedLaunching (UIApplication application, NSDictionary launchOptions)
        {
            // The listener is created and started before the window exists, so listening begins
            // ahead of any UI setup.
            listener = CommandListener.Create ();
            listener.Listen ();

            // The window covers the main screen's bounds. An empty view controller is set as root
            // so that launch completes with a root controller in place.
            Window = new UIWindow (UIScreen.MainScreen.Bounds) {
                RootViewController = new UIViewController ()
            };

            Window.MakeKeyAndVisible ();

            return true;
        }

        /// <summary>
        /// A ContentPage with a three-by-three Grid whose rows and columns are sized Auto, star and
        /// 100. Its labels and box views show single cells, a two-row span and a two-column span.
        /// </summary>
        private static string xaml =
@"<ContentPage xmlns=""http://xamarin.com/schemas/2014/forms""
             xmlns:x=""http://schemas.microsoft.com/winfx/2009/xaml""
             x:Class=""XamlSamples.GridDemoPage""
             Title=""Grid Demo Page"">

  <ContentPage.Padding>
    <OnPlatform x:TypeArguments=""Thickness""
                iOS=""0, 20, 0, 0"" />
  </ContentPage.Padding>

  <Grid>
    <Grid.RowDefinitions>
      <RowDefinition Height=""Auto"" />
      <RowDefinition Height=""*"" />
      <RowDefinition Height=""100"" />
    </Grid.RowDefinitions>

    <Grid.ColumnDefinitions>
      <ColumnDefinition Width=""Auto"" />
      <ColumnDefinition Width=""*"" />
      <ColumnDefinition Width=""100"" />
    </Grid.ColumnDefinitions>

    <Label Text=""Autosized cell""
           Grid.Row=""0"" Grid.Column=""0""
           TextColor=""White""
           BackgroundColor=""Blue"" />

    <BoxView Color=""Silver""
             HeightRequest=""0""
             Grid.Row=""0"" Grid.Column=""1"" />

    <BoxView Color=""Teal""
             Grid.Row=""1"" Grid.Column=""0"" />

    <Label Text=""Leftover space""
           Grid.Row=""1"" Grid.Column=""1""
           TextColor=""Purple""
           BackgroundColor=""Aqua""
           XAlign=""Center""
           YAlign=""Center"" />

    <Label Text=""Span two rows (or more if you want)""
           Grid.Row=""0"" Grid.Column=""2"" Grid.RowSpan=""2""
           TextColor=""Yellow""
           BackgroundColor=""Blue""
           XAlign=""Center""
           YAlign=""Center"" />

    <Label Text=""Span two columns""
           Grid.Row=""2"" Grid.Column=""0"" Grid.ColumnSpan=""2""
           TextColor=""Blue""
           BackgroundColor=""Yellow""
           XAlign=""Center""
           YAlign=""Center"" />

    <Label Text=""Fixed 100x100""
           Grid.Row=""2"" Grid.Column=""2""
           TextColor=""Aqua""
           BackgroundColor=""Red""
           XAlign=""Center""
           YAlign=""Center"" />

  </Grid>
</ContentPage>";
    }
}
