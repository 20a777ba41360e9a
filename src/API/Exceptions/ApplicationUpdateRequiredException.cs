/*
 * Exception type signalling a required application update, with the usual constructor overloads
 * over ApplicationException.
 */
using System;

namespace SyteVia.API.Exceptions
{
	public class ApplicationUpdateRequiredException : ApplicationException
	{
		public ApplicationUpdateRequiredException()
		{
		}


		public ApplicationUpdateRequiredException(String message)
			: base(message)
		{
		}


		/// <summary>
		/// Chains to the two-argument constructor, pairing the inner exception with a fixed message
		/// saying the application will exit.
		/// </summary>
		public ApplicationUpdateRequiredException(Exception ex)
			: this("An application update is required.  The application will exit.", ex)
		{
		}


		public ApplicationUpdateRequiredException(String message, Exception ex)
			: base(message, ex)
		{
		}
	}
}
