using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace MonoTouch.Design.Server
{
	// http://opensource.apple.com/source/Libsystem/Libsystem-53.20.1/asl.subproj/asl.h
	public static class Asl
	{
		const string Library = "libSystem.dylib";

		// defined in asl.h
		const string AslKeyTime = "Time";
		const string AslKeyTimeNsec = "TimeNanoSec";

		// for GetLog
		const string AslKeyHost = "Host";
		const string AslKeySender = "Sender";
		const string AslKeyPid = "PID";
		const string AslKeyMsg = "Message";
		const string AslKeyMsgId = "ASLMessageID";
		const string AslKeyRefPid = "RefPID";
		const string AslKeyRefProc = "RefProc";
		const string AslKeyAuxiliaryTitle = "ASLAuxTitle";

		enum AslType : uint
		{
			Message = 0,
			Query = 1
		}
		[Flags]
		enum AslOperator : uint
		{
			/// <summary>
			/// The comparisons (1–7) sit in the low bits. The modifier flags from 0x10 up are OR-ed
			/// onto them, as in Prefix | CaseFold.
			/// </summary>
			CaseFold = 0x10,
			Prefix = 0x20,
			Suffix = 0x60,
			Substring = Suffix,
			Numeric = 0x80,
			Regex = 0x100,

			Equal = 1,
			Greater = 2,
			GreaterOrEqual = 3,
			Less = 4,
			LessOrEqual = 5,
			NotEqual = 6,
			True = 7
		}

		enum AslStatus : uint
		{
			OK = 0,
			InvalidArg = 1,
			InvalidStore = 2,
			InvalidString = 3,
			InvalidId = 4,
			InvalidMessage = 5,
			NotFound = 6,
			ReadFailed = 7,
			WriteFailed = 8,
			NoMemory = 9,
			AccessDenied = 10,
			ReadOnly = 11,
			WriteOnly = 12,
			MatchFailed = 13,
			NoRecords = 14,

			Failed = 9999
		}

		[DllImport (Library, EntryPoint = "asl_new")]
		static extern IntPtr CreateObject (AslType type);

		[DllImport (Library, EntryPoint = "asl_set_query")]
		static extern void SetQuery (IntPtr query, string key, string value, AslOperator op);

		[DllImport (Library, EntryPoint = "asl_search")]
		static extern IntPtr Search (IntPtr client, IntPtr query);

		[DllImport (Library, EntryPoint = "asl_get")]
		static extern IntPtr GetField (IntPtr message, string key);

		[DllImport (Library, EntryPoint = "aslresponse_next")]
		static extern IntPtr GetNextMessageFromResponse (IntPtr response);

		// int aslresponse_free(aslresponse r);
		[DllImport (Library, EntryPoint = "aslresponse_free")]
		static extern void FreeResponse (IntPtr response);

		// int asl_free(aslmsg msg);
		[DllImport (Library, EntryPoint = "asl_free")]
		static extern void FreeMessage (IntPtr message);

		/// <summary>
		/// Static, so it carries over between calls. Only the id of the last message yielded is
		/// kept, so a duplicate is dropped only when it directly follows its twin.
		/// </summary>
		static string lastMessageId;
		/// <summary>
		/// Lazy iterator: the native query runs on the first MoveNext, and the finally block runs
		/// only when enumeration ends or the enumerator is disposed. It yields the auxiliary title
		/// of each message whose title starts with the conflict phrase, ignoring case, and whose
		/// time lies within [after, before] to the nanosecond.
		/// </summary>
		public static IEnumerable<string> GetLogLines (DateTime after, DateTime? before = null)
		{
			var sw = Stopwatch.StartNew ();

			// Creating an ASL query message.
			var query = CreateObject (AslType.Query);
			IntPtr response = IntPtr.Zero, message = IntPtr.Zero;

			// Seconds since epoch, UTC
			// After has to round down, which it does by default since
			// we're converting from an integer measure of time to a fractional
			long after_nsec, before_nsec = 0L;
			// Splits each bound into whole seconds and a nanosecond remainder, e.g. 12.25 s after
			// the epoch gives sec 12, nsec 250000000. Without a before bound both parts stay 0.
			long after_sec = ConvertToUnixTimestamp (after, out after_nsec), before_sec = before != null ? ConvertToUnixTimestamp (before.Value, out before_nsec) : 0L;

			LoggingService.LogInfo ("Using ASL to search for constraints from {0}.{1:D9} to {2}.{3:D9}", after_sec, after_nsec, before_sec, before_nsec);

			try {
				SetQuery (query, AslKeyAuxiliaryTitle, "Unable to simultaneously satisfy constraints.", AslOperator.Prefix | AslOperator.CaseFold);

				// ASL only compares Time in whole seconds, so the loop below repeats both bounds
				// with nanosecond precision.
				var sec_value = after_sec.ToString ();
				if (before != null)
					SetQuery (query, AslKeyTime, sec_value, AslOperator.GreaterOrEqual | AslOperator.Numeric);
				else
					SetQuery (query, AslKeyTime, sec_value, AslOperator.GreaterOrEqual | AslOperator.Numeric);

				// Executing the query.
				response = Search (IntPtr.Zero, query);
				// An empty search yields nothing, but the finally block still frees the query.
				if (response == IntPtr.Zero)
					yield break;
				// Looping over the messages contained in the response.
				// The response is a kind of read-once iterator: once we've gone through them all, we cannot rewind. It's not a big deal.
				while ((message = GetNextMessageFromResponse (response)) != IntPtr.Zero) {
					// Not necessary, but let's check the time, that can be useful to check that the query is actually doing its job.
					string message_sec = GetFieldAsString (message, AslKeyTime);
					// Int64.Parse throws if the Time or TimeNanoSec field is missing or not
					// numeric, which ends the enumeration.
					long actual_sec = Int64.Parse (message_sec);
					string message_nsec = GetFieldAsString (message, AslKeyTimeNsec);
					long actual_nsec = Int64.Parse (message_nsec);
					// Combined nanosecond count, e.g. sec 12 and nsec 5 give 12000000005. This
					// stays far inside a long for any realistic timestamp.
					long actual_nanos = (actual_sec * 1000000000) + actual_nsec;

					if (before != null) {
						long before_nanos = (before_sec * 1000000000) + before_nsec;
						if (actual_nanos > before_nanos) {
							LoggingService.LogInfo ("Skipping constraint violation because {0}.{1:D9} > specified max time {2}.{3:D9}", actual_sec, actual_nsec, before_sec, before_nsec);
							continue;
						}
					}

					// Both bounds are inclusive: a message exactly at after or before is kept.
					if (actual_nanos < (after_sec * 1000000000) + after_nsec) {
						LoggingService.LogInfo ("Skipping constraint violation because {0}.{1:D9} < specified timestamp {2}.{3:D9}", actual_sec, actual_nsec, after_sec, after_nsec);
						continue;
					}

					// Apple Logging messages get logged to ASL twice: once under a com.apple.message.domain key
					// and another time under no key. Filter the second to avoid duplicate constraint errors
					var asl_msg_id = GetFieldAsString (message, AslKeyMsgId);
					if (asl_msg_id == lastMessageId)
						continue;
					lastMessageId = asl_msg_id;

					// Getting the message content.
					// asl_get returns a string (they will be indeed only strings, since we made addition only with asl_set_query).
					yield return GetFieldAsString (message, AslKeyAuxiliaryTitle);

				}			
			} finally {
				// Memory deallocation.
				FreeMessage (query);
				if (response != IntPtr.Zero)
					FreeResponse (response);
				else if (message != IntPtr.Zero)
					FreeMessage (message);
				sw.Stop ();
				LoggingService.LogInfo ("ASL Search took {0}ms", sw.ElapsedMilliseconds);
			}
		}

		/// <summary>
		/// Seconds since the Unix epoch in UTC, with the fractional part returned in nanoSecs. For
		/// example, 2.5 s gives 2 and 500000000, or 3 with roundUp. The fraction comes from a
		/// double, so its precision is well below a nanosecond at present-day magnitudes.
		/// </summary>
		static long ConvertToUnixTimestamp (DateTime dt, out long nanoSecs, bool roundUp = false)
		{
			var t = dt.ToUniversalTime () - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			var total_secs = t.TotalSeconds;
			nanoSecs = (long)((total_secs - Math.Truncate (total_secs)) * 1000000000);
			return (long)(roundUp ? Math.Ceiling (total_secs) : Math.Floor (total_secs));
		}

		/// <summary>
		/// Returns null when the message has no such field.
		/// </summary>
		static string GetFieldAsString (IntPtr message, string field)
		{
			var value = GetField (message, field);
			return value != IntPtr.Zero ? Marshal.PtrToStringAuto (value) : null;
		}
	}
}
