using System;
using System.Threading;

namespace SyteVia.API.Common.Communication
{
    /// <summary>
    /// Raised when a service call fails; a handler may run the call again through RetryLastCall.
    /// </summary>
    public class RetryEventArgs : EventArgs
    {
        private readonly Exception _exception;
        private readonly int _currentRetryCount;
        private readonly Func<object> _retryFunction;

        public RetryEventArgs(Exception exception, int currentRetryCount, Func<object> retryFunction)
        {
            _exception = exception;
            _currentRetryCount = currentRetryCount;
            _retryFunction = retryFunction;
        }

        public Exception Exception { get { return _exception; } }

        /// <summary>
        /// 1 for a call's first retry; each retry that fails again raises an event one higher.
        /// </summary>
        public int CurrentRetryCount { get { return _currentRetryCount; } }

        /// <summary>
        /// Runs the failed call again.
        /// </summary>
        public Func<object> RetryFunction { get { return _retryFunction; } }

        public bool SilentRetry { get; set; }
        public bool Handled { get; set; }
        public bool Cancel { get; set; }
        public int MaxRetryCount { get; set; }
        public TimeSpan RetryDelayTimeSpan { get; set; }
        public bool IsRetryFunctionAsync { get; set; }

        /// <summary>
        /// True once a retry has run and returned Result.
        /// </summary>
        public bool RetryFunctionCalled { get; private set; }
        public object Result { get; private set; }

        /// <summary>
        /// Waits RetryDelayTimeSpan, then runs the failed call again and keeps its result.
        /// </summary>
        public void RetryLastCall()
        {
            Thread.Sleep(RetryDelayTimeSpan);
            Result = _retryFunction();
            RetryFunctionCalled = true;
        }
    }
}
