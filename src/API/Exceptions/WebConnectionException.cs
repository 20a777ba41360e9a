/*
 * Defines a WebException subtype for web connection failures; the constructor taking only an
 * exception wraps it under a fixed default message through the two-argument constructor.
 */
namespace SyteVia.API.Exceptions
{
    using System;
    using System.Net;

    public class WebConnectionException : WebException
    {
        #region Constructors

        public WebConnectionException()
        { }

        public WebConnectionException(string message)
            : base(message)
        { }

        public WebConnectionException(Exception ex)
            : this("A web connection error occurred.", ex)
        { }

        public WebConnectionException(string message, Exception ex)
            : base(message, ex)
        { }

        #endregion
    }
}
