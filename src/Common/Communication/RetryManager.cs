using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Services.Protocols;
using System.Windows.Forms;

namespace SyteVia.Common.Communication
{
    /// <summary>
    /// Decides whether failed service calls are retried, counting retries per retry function type.
    /// </summary>
    public abstract class RetryManager
    {
        private readonly string _productName;
        private readonly Dictionary<Type, int> _retryCounts = new Dictionary<Type, int>();
        private int _maxRetryCount;
        private TimeSpan _retryDelayTimeSpan = TimeSpan.Zero;

        protected RetryManager(string distributorName, string productName)
        {
            _productName = productName;
        }

        /// <summary>
        /// Zero or less means no limit.
        /// </summary>
        public int MaxRetryCount
        {
            get { return _maxRetryCount; }
            set { _maxRetryCount = value; }
        }

        /// <summary>
        /// The minimum delay before a retry.
        /// </summary>
        public TimeSpan RetryDelayTimeSpan
        {
            get { return _retryDelayTimeSpan; }
            set { _retryDelayTimeSpan = value; }
        }

        /// <summary>
        /// True for what a failed SOAP or HTTP service call raises.
        /// </summary>
        public virtual bool IsWebServiceException(Exception ex)
        {
            return ex is SoapException || ex is WebException;
        }

        protected void InitializeRetryCount(Type type)
        {
            _retryCounts[type] = 0;
        }

        protected void IncrementRetryCount(Type type)
        {
            _retryCounts[type] = GetRetryCount(type) + 1;
        }

        protected int GetRetryCount(Type type)
        {
            int count;
            _retryCounts.TryGetValue(type, out count);
            return count;
        }

        /// <summary>
        /// Asks the user whether to retry after ex.
        /// </summary>
        protected virtual DialogResult GetRetryConfirmation(Exception ex)
        {
            return MessageBox.Show(ex.Message + Environment.NewLine + Environment.NewLine + "Retry?",
                _productName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        }

        protected abstract void OnRetryNotSelected(Exception ex, bool isSilentRetry);
    }
}
