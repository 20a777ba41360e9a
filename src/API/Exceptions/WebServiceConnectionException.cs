/*
 * Exception type for web service connection failures, specialising WebConnectionException with
 * matching constructor overloads.
 */
using System;

namespace SyteVia.API.Exceptions
{
	public class WebServiceConnectionException : WebConnectionException
	{
		public WebServiceConnectionException()
		{
		}


		public WebServiceConnectionException(string message)
			: base(message)
		{
		}


		/// <summary>
		/// Supplies a generic connection-error message directly to the base type, keeping the
		/// caught exception as the inner exception.
		/// </summary>
		public WebServiceConnectionException(Exception ex)
			: base("A web service connection error occurred.", ex)
		{
		}


		public WebServiceConnectionException(string message, Exception ex)
			: base(message, ex)
		{
		}
	}
}
