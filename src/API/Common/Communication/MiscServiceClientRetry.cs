using System;

using SyteVia.API.Services;
using SyteVia.API.Services.ClientRetry;
using SyteVia.API.Services.Messages;

namespace SyteVia.API.Common.Communication
{
    /// <summary>
    /// Calls MiscService and raises Retry when a call fails with a web service exception.
    /// </summary>
    public class MiscServiceClientRetry : IDisposable
    {
        private MiscServiceClient _client = new MiscServiceClient();

        public event RetryEventHandler Retry;

        public WhiteLabelMetaData[] GetWhiteLabelMetaData(string apiKey)
        {
            return Call(delegate { return _client.GetWhiteLabelMetaData(apiKey); }, 1);
        }

        public UserAccountInfoResponse GetUserAccountInfo(string apiKey, string registrationKey)
        {
            return Call(delegate { return _client.GetUserAccountInfo(apiKey, registrationKey); }, 1);
        }

        /// <summary>
        /// Returns the result of a retry that ran; where none ran, the call's exception is thrown.
        /// </summary>
        private T Call<T>(Func<T> call, int currentRetryCount)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                // A failed call faults the channel, so a new client serves the next call.
                _client.Abort();
                _client = new MiscServiceClient();

                RetryEventHandler retry = Retry;
                if (retry == null || !ClientRetryManager.Instance.IsWebServiceException(ex))
                    throw;

                RetryEventArgs e = new RetryEventArgs(ex, currentRetryCount, delegate { return Call(call, currentRetryCount + 1); });
                retry(this, e);
                if (!e.RetryFunctionCalled)
                    throw;

                return (T)e.Result;
            }
        }

        public void Dispose()
        {
            _client.Close();
        }
    }
}
