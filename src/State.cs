/*
 * Holds one control state's title, colours and images for a UIButton. FromButton captures a
 * button's per-state appearance, and ApplyTo replays it onto a button.
 */
using Foundation;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace MonoTouch.Design {
	public class State {
		public static readonly UIControlState[] ButtonStates = new [] {
			UIControlState.Normal,
			UIControlState.Highlighted,
			UIControlState.Disabled,
			UIControlState.Selected,
		};

		public UIControlState ControlState { get; set; }
		public NSAttributedString AttributedTitle { get; set; }
		public string Title { get; set; }
		public UIColor TitleColor { get; set; }
		public UIColor TitleShadowColor { get; set; }
		public UIImage Image { get; set; }
		public UIImage BackgroundImage { get; set; }

		public void ApplyTo (UIButton btn)
		{
			// Only non-null properties are applied, so missing ones leave the button's existing
			// value for that state untouched.
			if (AttributedTitle != null)
				btn.SetAttributedTitle (AttributedTitle, ControlState);
			if (Title != null)
				btn.SetTitle (Title, ControlState);
			if (TitleColor != null)
				btn.SetTitleColor (TitleColor, ControlState);
			if (TitleShadowColor != null)
				btn.SetTitleShadowColor (TitleShadowColor, ControlState);
			if (Image != null)
				btn.SetImage (Image, ControlState);
			if (BackgroundImage != null)
				btn.SetBackgroundImage (BackgroundImage, ControlState);
		}

		public static State FromButton (UIButton btn, UIControlState state)
		{
			// AttributedTitle is not read here, so it stays null and ApplyTo skips it.
			return new State {
				ControlState = state,
				Title = btn.Title (state),
				TitleColor = btn.TitleColor (state),
				TitleShadowColor = btn.TitleShadowColor (state),
				Image = btn.ImageForState (state),
				BackgroundImage = btn.BackgroundImageForState (state),
			};
		}

		public static IEnumerable<State> FromButton (UIButton btn)
		{
			// The Select is lazy: the button is read for the four ButtonStates each time the
			// result is enumerated, not when this method returns.
			return ButtonStates.Select (state => FromButton (btn, state));
		}
	}
}
