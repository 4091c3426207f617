using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MonoTouch.Design
{
	/// <summary>
	/// A string-keyed dictionary that travels in responses.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<T> : Dictionary<string, T>
	{
		public SerializableDictionary ()
		{
		}

		protected SerializableDictionary (SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}
	}
}
