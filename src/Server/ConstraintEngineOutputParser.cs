/*
 * Parses one line of layout-constraint conflict output into a ConflictingConstraint that holds the
 * constraint's kind, its hex handle and the hex ids of the views it names. ParseLine reads the
 * opening "<Type:0x…", chooses a body parser by that type, then requires the closing '>'. The body
 * parsers are hand-written recursive-descent routines that share ReadChar and PeekChar, which
 * throw ParseException at end of stream, and ParseAssert, which throws on any unexpected
 * character. One per-thread StringBuilder is reused by the name and member readers.
 * IsConstraintEngineOutputLog checks separately whether a whole log starts with the conflict
 * header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MonoTouch.Design.Server
{
	public static class ConstraintEngineOutputParser
	{
		public class ParseException : ApplicationException
		{
			public ParseException (string message) : base (message)
			{
			}
		}

		/// <summary>
		/// Each thread gets its own builder, created lazily in ObtainBuilder. Every call to
		/// ObtainBuilder clears it, so a caller must take its text before calling another reader
		/// that obtains it.
		/// </summary>
		[ThreadStatic]
		static StringBuilder sb = null;

		/// <summary>
		/// ParseObjectMember stops reading as soon as the characters read so far equal one of these
		/// names.
		/// </summary>
		static readonly HashSet<string> equationMembers = new HashSet<string> {
			"top",
			"bottom",
			"left",
			"right",
			"width",
			"height",
			"baseline",
			"midY",
			"midX",
			"leading",
			"trailing"
		};
		static readonly HashSet<char> equationOperators = new HashSet<char> {
			'<',
			'=',
			'>'
		};
		/// <summary>
		/// Characters that may start or continue a numeric constant. An equation's right-hand side
		/// that starts with one of them is treated as a constant, not an object.
		/// </summary>
		static readonly HashSet<char> numberElements = new HashSet<char> {
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'+',
			'-',
			'.'
		};

		static void ParseFail (string message)
		{
			throw new ParseException (message);
		}

		static void ParseAssert (bool condition, string message = "Assert failed")
		{
			if (!condition)
				ParseFail (message);
		}

		/// <summary>
		/// Expects the reader at '&lt;' and consumes through the matching '&gt;'. For example,
		/// "&lt;NSLayoutConstraint:0x7a1 UILabel:0x7b2.width == 100&gt;" gives Layout, handle 0x7a1
		/// and hints [0x7b2].
		/// </summary>
		public static ConflictingConstraint ParseLine (TextReader reader)
		{
			ParseAssert (ReadChar (reader) == '<', "Line should begin with '<'");
			var description = ParseObjectDescription (reader);
			// Item1 is the parsed hex address, used as the handle; Item2 is the text before ':',
			// used as the type name.
			var info = new ConflictingConstraint (description.Item2, description.Item1);
			switch (info.ConstraintType) {
			case ConflictingConstraint.Type.AutoresizingMask:
				info.HintViewIds = ParseAutoresizingMaskConstraint (reader);
				break;

			case ConflictingConstraint.Type.Layout:
				info.HintViewIds = ParseLayoutConstraint (reader);
				break;
			default:
				// We don't care about the constraint contents, but we have to parse it
				// out so that we can get to the end.
				ParseLayoutConstraint (reader);
				break;
			}
			ParseAssert (ReadChar (reader) == '>', "Line should end with '>'");
			return info;
		}

		/// <summary>
		/// Reads two mask definitions, such as "h=-&amp;-" and "v=&amp;--", before the layout
		/// expression; only the expression's view ids are kept.
		/// </summary>
		static long[] ParseAutoresizingMaskConstraint (TextReader reader)
		{
			CleanWhiteSpace (reader);
			ParseAutoresizingMaskDefinition (reader);
			CleanWhiteSpace (reader);
			ParseAutoresizingMaskDefinition (reader);
			CleanWhiteSpace (reader);
			return ParseLayoutExpression (reader);
		}

		static void ParseAutoresizingMaskDefinition (TextReader reader)
		{
			char c = ReadChar (reader);
			ParseAssert (c == 'h' || c == 'v');
			ParseAssert (ReadChar (reader) == '=');
			// Each definition has exactly three mask characters, each either '-' or '&'.
			for (int i = 0; i < 3; i++) {
				c = ReadChar (reader);
				ParseAssert (c == '-' || c == '&');
			}
		}

		static long[] ParseLayoutConstraint (TextReader reader)
		{
			CleanWhiteSpace (reader);
			return ParseLayoutExpression (reader);
		}

		/// <summary>
		/// A leading 'V' or 'H' selects visual-format syntax; anything else is read as an equation.
		/// </summary>
		static long[] ParseLayoutExpression (TextReader reader)
		{
			var firstChar = PeekChar (reader);
			if (firstChar == 'V' || firstChar == 'H')
				return ParseLayoutAxisExpression (reader);
			else
				return ParseLayoutEquationExpression (reader);
		}

		/// <summary>
		/// Handles "H:[View:0x1(50)]", which returns one id, and edge-to-edge forms such as
		/// "H:|-(8)-[View:0xa] (Names: '|':UIView:0xb )". The second form returns [0xb, 0xa]: the
		/// superview named after "Names:" fills the '|' side.
		/// </summary>
		static long[] ParseLayoutAxisExpression (TextReader reader)
		{
			var firstChar = ReadChar (reader);
			ParseAssert (firstChar == 'V' || firstChar == 'H');
			ParseAssert (ReadChar (reader) == ':');
			Tuple<long, string> firstObjectDescription = null;
			Tuple<long, string> secondObjectDescription = null;
			if (PeekChar (reader) != '|') {
				ParseAssert (ReadChar (reader) == '[');
				firstObjectDescription = ParseObjectDescription (reader);

				// A size-only form ends here and the bracket closes right after the number, so
				// only the one view id is returned.
				if (PeekChar (reader) == '(') {
					ParseAssert (ReadChar (reader) == '(');
					ParseNumber (reader);
					ParseAssert (ReadChar (reader) == ')');
					ParseAssert (ReadChar (reader) == ']');
					return new [] { firstObjectDescription.Item1 };
				}
				ParseAssert (ReadChar (reader) == ']');
			} else {
				ParseAssert (ReadChar (reader) == '|');
			}

			// Now assume that we're in some variation of: -(NSSpace(8))-
			ParseAssert (ReadChar (reader) == '-');
			ParseAssert (ReadChar (reader) == '(');
			// The margin is either "NSSpace(n)" or a bare number; both are read and discarded.
			if (PeekChar (reader) == 'N') {
				foreach (var c in "NSSpace")
					ParseAssert (ReadChar (reader) == c);
				ParseAssert (ReadChar (reader) == '(');
				ParseNumber (reader);
				ParseAssert (ReadChar (reader) == ')');
			} else {
				// We ignore the number; don't care about the margin
				ParseNumber (reader);
			}
			ParseAssert (ReadChar (reader) == ')');
			ParseAssert (ReadChar (reader) == '-');

			// Now the second object
			if (PeekChar (reader) != '|') {
				ParseAssert (ReadChar (reader) == '[');
				secondObjectDescription = ParseObjectDescription (reader);
				ParseAssert (ReadChar (reader) == ']');
			} else {
				ParseAssert (ReadChar (reader) == '|');
			}

			// When one side is the superview edge ('|'), the view is named afterwards:
			// (Names: '|':UIView:0xd95fc80 )
			if (firstObjectDescription == null || secondObjectDescription == null) {
				CleanWhiteSpace (reader);
				foreach (var c in "(Names: '|':") {
					ParseAssert (ReadChar (reader) == c, "Didn't find: " + c);
				}

				var nameDescription = ParseObjectDescription (reader);
				// The named view fills whichever side was written as '|'.
				if (firstObjectDescription == null) {
					firstObjectDescription = nameDescription;
				} else if (secondObjectDescription == null) {
					secondObjectDescription = nameDescription;
				}
				CleanWhiteSpace (reader);
				ParseAssert (ReadChar (reader) == ')');
			}

			return new [] { firstObjectDescription.Item1, secondObjectDescription.Item1 };
		}

		/// <summary>
		/// Reads "A.member op B.member [offset]" or "A.member op constant". It returns both view
		/// ids in the first case and only A's id in the second.
		/// </summary>
		static long[] ParseLayoutEquationExpression (TextReader reader)
		{
			var firstObjectDescription = ParseObjectDescription (reader);
			ParseObjectMember (reader);
			CleanWhiteSpace (reader);
			ParseAssert (equationOperators.Contains (ReadChar (reader)));
			if (equationOperators.Contains (PeekChar (reader))) {
				// Operators such as '<=' and '>=' take two characters
				ReadChar (reader);
			}
			CleanWhiteSpace (reader);

			// The right-hand side is either another object or a constant
			if (!numberElements.Contains (PeekChar (reader))) {
				var secondObjectDescription = ParseObjectDescription (reader);
				ParseObjectMember (reader);
				// An optional offset such as " + 8" follows; ParseNumber takes the sign, the
				// whitespace and the digits together.
				if (PeekChar (reader) == ' ') {
					CleanWhiteSpace (reader);
					ParseNumber (reader);
					CleanWhiteSpace (reader);
				}
				return new [] { firstObjectDescription.Item1, secondObjectDescription.Item1 };
			} else {
				// We are a:<constant>, we give the description that way.
				ParseNumber (reader);
			}

			return new [] { firstObjectDescription.Item1 };
		}

		/// <summary>
		/// Consumes any run of digits, signs and dots, together with the whitespace after each one,
		/// so "- 20" is read as a whole. The value itself is discarded. Nothing is consumed if the
		/// next character is not one of these.
		/// </summary>
		static void ParseNumber (TextReader reader)
		{
			while (numberElements.Contains (PeekChar (reader))) {
				ReadChar (reader);
				CleanWhiteSpace (reader);
			}
		}

		/// <summary>
		/// Appends one character at a time until the text matches a name in equationMembers. A
		/// member outside that set keeps reading until end of stream throws.
		/// </summary>
		static void ParseObjectMember (TextReader reader)
		{
			ParseAssert (ReadChar (reader) == '.');
			var sb = ObtainBuilder ();
			do {
				sb.Append (ReadChar (reader));
			} while (!equationMembers.Contains (sb.ToString ()));
		}

		/// <summary>
		/// Reads "Name:0xHEX". The name is everything up to the first ':', and the hex digits end
		/// at the first character that is not a letter or digit, such as '.', ']' or a space.
		/// </summary>
		static Tuple<long, string> ParseObjectDescription (TextReader reader)
		{
			var sb = ObtainBuilder ();
			char c;
			while ((c = ReadChar (reader)) != ':') {
				sb.Append (c);
			}
			var descriptiveName = sb.ToString ();
			sb.Clear ();

			ParseAssert (ReadChar (reader) == '0');
			ParseAssert (ReadChar (reader) == 'x');
			while (Char.IsLetterOrDigit (PeekChar (reader))) {
				sb.Append (ReadChar (reader));
			}
			// The digits are parsed as hexadecimal; for example, "7a1" gives 1953.
			var address = Int64.Parse(sb.ToString (), NumberStyles.HexNumber);

			return Tuple.Create (address, descriptiveName);
		}

		/// <summary>
		/// Turns end of stream into a ParseException instead of returning the -1 cast to a char.
		/// </summary>
		static char ReadChar (TextReader reader)
		{
			int v = reader.Read ();
			if (v == -1) {
				ParseFail ("Expected character but got end of stream");
			}
			return (char)v;
		}

		static char PeekChar (TextReader reader)
		{
			int v = reader.Peek ();
			if (v == -1) {
				ParseFail ("Expected character but got end of stream");
			}
			return (char)v;
		}

		/// <summary>
		/// Stops quietly at end of stream, so trailing whitespace never raises an error.
		/// </summary>
		static void CleanWhiteSpace (TextReader reader)
		{
			while (true) {
				int i = reader.Peek ();
				if (i == -1 || !Char.IsWhiteSpace ((char)i))
					break;

				reader.Read ();
			}
		}

		static StringBuilder ObtainBuilder ()
		{
			if (sb == null) {
				sb = new StringBuilder ();
			} else {
				sb.Clear ();
			}

			return sb;
		}

		/// <summary>
		/// Returns true only when the log contains a newline and its first line ends with the
		/// header text. A one-line log returns false even if that line is the header.
		/// </summary>
		public static bool IsConstraintEngineOutputLog (string log)
		{
			if (log == null)
				return false;

			int newLineIndex = log.IndexOf (Environment.NewLine);
			if (newLineIndex == -1)
				return false;

			var firstLine = log.Substring (0, newLineIndex);
			return firstLine.EndsWith ("Unable to simultaneously satisfy constraints.");
		}
	}

	/// <summary>
	/// Holds the result of parsing one conflict line: the constraint's kind, its handle and the ids
	/// of the views it refers to.
	/// </summary>
	public struct ConflictingConstraint {
		public enum Type {
			Unknown,
			Layout,
			AutoresizingMask,
		}

		private long[] hintViewIds;

		/// <summary>
		/// Maps the constraint's class name to a Type; any unrecognised name becomes Unknown.
		/// </summary>
		public ConflictingConstraint (string constraintType, long constraintHandle) 
			: this (ParseConstraintType (constraintType), constraintHandle)
		{ }
			
		/// <summary>
		/// The chained this() call gives every field of the struct a value before the
		/// auto-properties are assigned.
		/// </summary>
		public ConflictingConstraint (Type constraintType, long constraintHandle) : this ()
		{
			this.hintViewIds = null;
			ConstraintType = constraintType;
			ConstraintHandle = constraintHandle;
		}

		public Type ConstraintType { get; set; }
		public long ConstraintHandle { get; set; }
		public long[] HintViewIds {
			// Never returns null; when nothing has been set, an empty array is stored and
			// returned.
			get { return this.hintViewIds ?? (this.hintViewIds = new long [0]); }
			set { this.hintViewIds = value; }
		}

		public override string ToString ()
		{
			// The handle and ids are printed in uppercase hex, so a handle of 1953 prints as
			// "7A1".
			return string.Format ("[ConflictingConstraint: ConstraintType={0}, ConstraintHandle={1}, HintViewIds={2}]", ConstraintType, ConstraintHandle.ToString("X"), "(" + string.Join (", ", HintViewIds.Select (h => h.ToString("X"))) + ")");
		}

		/// <summary>
		/// The match is exact and case-sensitive.
		/// </summary>
		public static Type ParseConstraintType (string type)
		{
			switch (type) {
			case "NSAutoresizingMaskLayoutConstraint":
				return ConflictingConstraint.Type.AutoresizingMask;

			case "NSLayoutConstraint":
				return ConflictingConstraint.Type.Layout;

			default:
				return ConflictingConstraint.Type.Unknown;
			}
		}
	}
}
