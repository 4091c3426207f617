// Stand-in for CoreFoundation's run loop (the iOS platform cannot run here): a queue of actions that one thread executes in order.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace CoreFoundation
{
	internal sealed class CFRunLoop
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();

		// Executes the queued actions forever; an exception of an action nobody waits for is reported and the loop goes on.
		internal void Run ()
		{
			foreach (var action in queue.GetConsumingEnumerable ()) {
				try {
					action ();
				} catch (Exception e) {
					Console.Error.WriteLine ("Unhandled exception on the main loop: {0}", e);
				}
			}
		}

		internal void Perform (Action action, bool wait)
		{
			if (!wait) {
				queue.Add (action);
				return;
			}
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim ()) {
				queue.Add (() => {
					try {
						action ();
					} catch (Exception e) {
						error = ExceptionDispatchInfo.Capture (e);
					} finally {
						done.Set ();
					}
				});
				done.Wait ();
			}
			error?.Throw ();
		}
	}
}
