using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Designer;
using Foundation;
using UIKit;
using ObjCRuntime;
using CoreFoundation;

namespace MonoTouch.Design.Server
{
	public class ConstraintModelMatcher
	{
		// If we're able to swizzle the necessary delegate methods for constraint matching, then
		// we'll try to used that method of matching rather than the old fallback ASL querying
		static bool canSwizzle;
		/// <summary>
		/// The most recently constructed matcher. The static swizzled callback records conflicts
		/// into it.
		/// </summary>
		static ConstraintModelMatcher current;

		readonly Dictionary<long, ProxiedView> handleViewCache = new Dictionary<long, ProxiedView> ();
		readonly Dictionary<long, Constraint> handleConstraintCache = new Dictionary<long, Constraint> ();
		readonly List<ConflictingConstraint> conflicts = new List<ConflictingConstraint> ();

		DateTime startTime;
		bool needsAslParse;

		static ConstraintModelMatcher ()
		{
			// Try to swizzle UIView.engine:willBreakConstraint:dueToMutuallyExclusiveConstraints: and 
			// UIWindow.engine:willBreakConstraint:dueToMutuallyExclusiveConstraints: and log the encoded 
			// constraint descriptions so we don't need to use the logger.
			var sel = Selector.GetHandle ("engine:willBreakConstraint:dueToMutuallyExclusiveConstraints:");
			// |= makes matching count as available if either class could be swizzled.
			canSwizzle |= new Class ("UIView").SwizzleInstanceMethod (sel, (ReplacementMethod3)SwizzledConstraintConflictLogger);
			canSwizzle |= new Class ("UIWindow").SwizzleInstanceMethod (sel, (ReplacementMethod3)SwizzledConstraintConflictLogger);

			if (!canSwizzle)
				LoggingService.LogWarning ("Unable to swizzle engine:willBreakConstraint:dueToMutuallyExclusiveConstraints: - falling back to ASL");
		}

		public ConstraintModelMatcher ()
		{
			// used to track the time when constraint matching begins, to narrow down the logs that we care about
			current = this;
			// Local time; Asl.GetLogLines converts it to UTC before querying.
			startTime = DateTime.Now;
		}

		// This method gets called when the engine notices a conflict is about to happen.
		static void SwizzledConstraintConflictLogger (IMP3 original, IntPtr id, IntPtr sel, IntPtr engine, IntPtr brokenConstraint, IntPtr conflictingConstraints)
		{
			try {
				var constraints = Runtime.GetNSObject (conflictingConstraints) as NSArray;

				// If this is the case, then something went horribly wrong. We should have only been called with NSArray containing
				// NSLayoutConstraints
				if (constraints == null || current == null) {
					LoggingService.LogWarning ("Unable to record conflicting constraint in SwizzledConstraintConflictLogger (falling back to ASL)");
					// Don't return here, call the original method to unbreak the constraint conflict recovery
				} else {
					// Reused for each constraint and cleared after it, so each conflict gets only
					// its own first and second item handles.
					var handles = new List<long> ();
					for (nuint i = 0; i < constraints.Count; i++) {
						var constraintConflict = constraints.GetItem<NSLayoutConstraint> (i);
						var conflict = new ConflictingConstraint (constraintConflict.GetNativeClass ().Name, constraintConflict.Handle.ToRawInt64 ());
						if (constraintConflict.FirstItem != null)
							handles.Add (constraintConflict.FirstItem.Handle.ToRawInt64 ());
						if (constraintConflict.SecondItem != null)
							handles.Add (constraintConflict.SecondItem.Handle.ToRawInt64 ());
						conflict.HintViewIds = handles.ToArray ();
						current.conflicts.Add (conflict);
						handles.Clear ();
					}
					// don't call the original method to avoid writing constraint errors to the ASL output
					return;
				}
			} catch (Exception e) {
				LoggingService.LogWarning ("Unable to record conflicting constraint in SwizzledConstraintConflictLogger (falling back to ASL): {0}", e);
			}

			if (current != null)
				current.needsAslParse = true;

			// unbreak the constraint conflict recovery
			original (id, sel, engine, brokenConstraint, conflictingConstraints);
		}

		public void ParseLogsIfNecessary ()
		{
			// We don't need to if we swizzled
			if (canSwizzle && !needsAslParse)
				return;

			// Keep the strings as whole lines so that we can more quickly eliminate lines
			// that don't start with (
			var constraintLogs = GetConstraintLogLines (startTime);

			// Always combine all output into a single log since constraint error logs aren't linear
			foreach (var logLines in constraintLogs) {
				var constraintDefinitions = ExtractConstraintDefinitions (logLines);

				foreach (var constraint in constraintDefinitions) {
					try {
						conflicts.Add (ConstraintEngineOutputParser.ParseLine (new System.IO.StringReader (constraint)));
					} catch (ConstraintEngineOutputParser.ParseException pe) {
						LoggingService.LogWarning ("A constraint failure couldn't be parsed correctly: \"{0}\". Reason: {1}", constraint, pe.Message);
					}
				}
			}
		}

		public void MatchConflictsWithModel (ModelObject root)
		{
			if (root == null)
				return;

			try {
				// The first exception stops matching of the remaining conflicts and is attached to
				// root.
				foreach (var conflict in conflicts) {
					MatchConflictWithModel (root, conflict);
				}
			} catch (Exception e) {
				root.SetError (e);
			}
		}

		void MatchConflictWithModel (ModelObject root, ConflictingConstraint conflict)
		{
			switch (conflict.ConstraintType) {
			case ConflictingConstraint.Type.AutoresizingMask:
				MatchAutoresizingMaskConflictWithModel (root, conflict);
				break;
			case ConflictingConstraint.Type.Layout:
				MatchLayoutConflictWithModel (root, conflict);
				break;
			case ConflictingConstraint.Type.Unknown:
				break;
			}
		}

		void MatchAutoresizingMaskConflictWithModel (ModelObject root, ConflictingConstraint conflict)
		{
			// iOS 8 autoresizing mask conflicts are just the handle of the view involved
			long hint = 0;
			ProxiedView view = null;
			// A single hint is taken as the view itself. With several, the first view that
			// translates its autoresizing mask is chosen.
			if (conflict.HintViewIds.Length == 1) {
				hint = conflict.HintViewIds [0];
			} else {
				foreach (var id in conflict.HintViewIds) {
					// See if we know this guy in the cache
					ProxiedView maybeView = null;
					if (!handleViewCache.TryGetValue (id, out maybeView)) {
						maybeView = FindProxiedView (root, id);
					}

					// in iOS7, when given two views with conflicting autoresizing mask constraints,
					// the second view is the one that triggered this constraint conflict so
					// if we find a view that has an autoresizing mask translation in our hint list, then
					// it's likely the thing in conflict
					if (maybeView != null && maybeView.TranslatesAutoresizingMaskIntoConstraints) {
						view = maybeView;
						break;
					}
				}
			}

			// hint stays 0 on the multi-hint path, so this lookup runs only for the single-hint
			// case.
			if (hint != 0 && !handleViewCache.TryGetValue (hint, out view))
				view = FindProxiedView (root, hint);

			if (view == null) {
				LoggingService.LogWarning ("Couldn't match autoresizing mask constraint conflict with a view: {0}", conflict);
				return;
			}

			view.AutoresizingMaskConflictWithConstraints = true;
		}

		void MatchLayoutConflictWithModel (ModelObject root, ConflictingConstraint conflict)
		{
			Constraint constraint;
			if (!handleConstraintCache.TryGetValue (conflict.ConstraintHandle, out constraint)) {
				// Find the NSLayoutConstraint that was associated with the given native handle
				var matchingConstraint = (NSLayoutConstraint)Runtime.GetNSObject (new IntPtr (conflict.ConstraintHandle));

				// Find the managed NSLayoutConstraint that has the same internal pointer as the one we are given
				constraint = root.WalkChildren ()
						   .OfType<Constraint> ()
						   .FirstOrDefault (c => c.ProxiedObject == matchingConstraint);

				if (constraint == null) {
					LoggingService.LogWarning ("Unable to find proxied constraint for {0}", conflict);
				} else {
					constraint.IsConflicting = true;
				}
				// Cached even when null, so an unmatched handle is not searched for again.
				handleConstraintCache [conflict.ConstraintHandle] = constraint;
			}
		}

		ProxiedView FindProxiedView (ModelObject root, long nativeHandle)
		{
			// Go through each view in the model and determine if they're the one we very,
			// very recently logged as being involved in a constraint conflict
			// (even with an * search, we're looking at less than 100 controls in 99% of cases)
			foreach (var view in root.WalkChildren ().OfType<ProxiedView>()) {
				// since views can be children of other views, this guard checks to
				// see if we've pruned up the list hierarchy too far when we find another match
				if (!(view.ProxiedObject is UIView))
					return null;

				var obj = (UIView)view.ProxiedObject;
				var handle = obj.Handle.ToRawInt64 ();
				// Every view visited is cached, so later lookups can skip the walk.
				handleViewCache [handle] = view;

				// The only view that matches
				if (handle == nativeHandle) {
					//found it
					return view;
				}
			}

			return null;
		}

		static string [][] GetConstraintLogLines (DateTime after)
		{
			return (
				from line in global::MonoTouch.Design.Server.Asl.GetLogLines (after)
				where ConstraintEngineOutputParser.IsConstraintEngineOutputLog (line)
				select line.Split (new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)).ToArray ();
		}

		///<summary>Figures out which lines are the start and end of the serialized constraint data</summary>
		static IEnumerable<string> ExtractConstraintDefinitions (string [] lines)
		{
			// Yields only the lines between "(" and ")". The "(" line itself is skipped because
			// the flag is set after the check.
			var insideConstraintList = false;

			foreach (var line in lines) {
				var trimmedLine = line.Trim ();

				// Potentially older of iOS 8 behavior where it would always log something useless
				// after the constraint list
				if (trimmedLine == ")")
					break;

				if (insideConstraintList) {
					// Strips the surrounding quotes and a trailing comma: "\"abc\"," gives
					// startIndex 1 and length 6 - 1 - 2 = 3, so "abc".
					var startIndex = trimmedLine.StartsWith ("\"") ? 1 : 0;
					var length = trimmedLine.Length - startIndex -
						 (trimmedLine.EndsWith ("\",") ? 2 : trimmedLine.EndsWith ("\"") ? 1 : 0);
					yield return trimmedLine.Substring (startIndex, length);
				}

				// if this is the line that marks the start of the constraint list
				if (trimmedLine == "(") {
					insideConstraintList = true;
				}
			}
		}
	}
}
