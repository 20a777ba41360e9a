/*
 * Signature of handlers that decide from RetryEventArgs whether a failed call runs again.
 */
namespace SyteVia.API.Common.Communication
{
    public delegate void RetryEventHandler(object sender, RetryEventArgs e);
}
