using System;
using System.Net;

namespace Xamarin.Designer
{
	/// <summary>
	/// An error that the server answers with the given status code and message instead of a 500.
	/// </summary>
	public class IPhoneDesignerException : Exception
	{
		public IPhoneDesignerException (HttpStatusCode statusCode, string message) : base (message)
		{
			StatusCode = statusCode;
		}

		public HttpStatusCode StatusCode { get; private set; }
	}
}
