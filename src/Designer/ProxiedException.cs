using System;
using System.Runtime.Serialization;

namespace Xamarin.Designer
{
	/// <summary>
	/// Carries an exception to the IDE: the original's type name, message and stack trace are kept
	/// as text (and inner exceptions as ProxiedExceptions), so it serializes whatever the original was.
	/// </summary>
	[Serializable]
	public class ProxiedException : Exception
	{
		string stackText;

		public ProxiedException (string message) : base (message)
		{
		}

		public ProxiedException (Exception inner)
			: base (inner?.Message, inner?.InnerException == null ? null : new ProxiedException (inner.InnerException))
		{
			ExceptionType = (inner as ProxiedException)?.ExceptionType ?? inner?.GetType ().FullName;
			stackText = inner?.StackTrace;
		}

		protected ProxiedException (SerializationInfo info, StreamingContext context) : base (info, context)
		{
			ExceptionType = info.GetString ("ExceptionType");
			stackText = info.GetString ("StackText");
		}

		/// <summary>
		/// Full name of the original exception's type; null for a ProxiedException made from a message.
		/// </summary>
		public string ExceptionType { get; private set; }

		public override string StackTrace {
			get { return stackText ?? base.StackTrace; }
		}

#pragma warning disable 672 // the protocol is BinaryFormatter: the obsolete serialization members are meant
		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue ("ExceptionType", ExceptionType);
			info.AddValue ("StackText", stackText);
		}
#pragma warning restore 672

		public override string ToString ()
		{
			// Exception.ToString starts with this type's name; report the original one instead.
			var text = base.ToString ();
			return ExceptionType == null ? text : ExceptionType + text.Substring (GetType ().FullName.Length);
		}
	}
}
