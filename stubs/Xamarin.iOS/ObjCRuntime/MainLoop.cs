// Stand-in for the application's main thread (the iOS platform cannot run here): the thread UIApplication.Main turns into the run loop.
using System;
using System.Threading;
using CoreFoundation;

namespace ObjCRuntime
{
	internal static class MainLoop
	{
		static readonly CFRunLoop loop = new CFRunLoop ();
		static Thread mainThread;

		// With no loop running (a test), every thread counts as the main one.
		internal static bool IsMainThread => mainThread == null || mainThread == Thread.CurrentThread;

		// Marks the calling thread as the main one, runs startup, then the queued actions until the process ends.
		internal static void Run (Action startup)
		{
			mainThread = Thread.CurrentThread;
			startup ();
			loop.Run ();
		}

		// Runs the action on the main thread and waits for it; its exception is rethrown here.
		internal static void Invoke (Action action)
		{
			if (IsMainThread)
				action ();
			else
				loop.Perform (action, true);
		}

		// Queues the action for the main loop; with no loop it runs at once.
		internal static void BeginInvoke (Action action)
		{
			if (mainThread == null)
				action ();
			else
				loop.Perform (action, false);
		}
	}
}
