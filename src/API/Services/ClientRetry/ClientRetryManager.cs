/*
 * Decides whether a failed service call is run again, for a client that can ask the user.
 * AutoRetryAndShowMessage first checks the event args' Handled and Cancel flags and the retry
 * limit. It then gets a confirmation, which is automatic when the retry is silent. On Yes or Retry
 * it raises the delay, increments the count, re-runs the last call and resets the count. Retry
 * counts live in the base class and are keyed by the runtime type of the retry function.
 */
using SyteVia.API.Common.Communication;
using SyteVia.Common;
using SyteVia.Common.Communication;
using System;
using System.Windows.Forms;
using System.ServiceModel;

namespace SyteVia.API.Services.ClientRetry
{
    public class ClientRetryManager : RetryManager
    {
        private static ClientRetryManager _instance;

        public static ClientRetryManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Created on first access with empty distributor and product names.
                    _instance = new ClientRetryManager("","");
                }

                return _instance;
            }
        }

        public ClientRetryManager(string distributorName,string productName)
            : base(distributorName,productName)
        {            
        }

        public override bool IsWebServiceException(Exception ex)
        {
            if (ex is EndpointNotFoundException)
            {
                return true;
            }
            return base.IsWebServiceException(ex);
        }

        protected virtual DialogResult GetRetryConfirmation(RetryEventArgs rargs)
        {
            if (rargs.SilentRetry)
            {
                return DialogResult.Retry;
            }
            // The non-silent path asks with the unwrapped exception rather than the wrapper held
            // by the args.
            return GetRetryConfirmation(ExceptionUtility.GetRealException(rargs.Exception));
        }

        public virtual bool AutoRetryAndShowMessage(RetryEventArgs rargs)
        {
            if (rargs.Handled)
            {
                return false;
            }
            
            if (rargs.Cancel)
            {
                return false;
            }

            if (!ValidateRetryCount(rargs))
            {
                OnRetryNotSelected(rargs);
                return false;
            }

            DialogResult retryConfirmation;
            try
            {
                retryConfirmation = GetRetryConfirmation(rargs);

                // Handled is set before acting on the answer, so a repeat call for the same args
                // returns false at the first check.
                rargs.Handled = true;

                if (retryConfirmation == DialogResult.Yes || retryConfirmation == DialogResult.Retry)
                {
                    // The delay is only ever raised. With a manager delay of 5s and an args delay
                    // of 2s the args get 5s, while an args delay of 8s stays 8s.
                    if (this.RetryDelayTimeSpan > rargs.RetryDelayTimeSpan)
                    {
                        rargs.RetryDelayTimeSpan = this.RetryDelayTimeSpan;
                    }

                    IncrementRetryCount(rargs);

                    try
                    {
                        rargs.RetryLastCall();
                    }
                    finally
                    {
                        // The count is reset in the finally, whether or not the retried call
                        // throws.
                        InitializeRetryCount(rargs);
                    }

                    return rargs.RetryFunctionCalled;
                }

                if (retryConfirmation == DialogResult.No)
                {
                    OnRetryNotSelected(rargs);
                }

                return false;
            }
            finally
            {
                // This also covers the case where getting the confirmation throws, so the args
                // still end up marked Handled.
                rargs.Handled = true;
            }
        }

        protected virtual bool ValidateRetryCount(RetryEventArgs rargs)
        {
            // The effective limit is the smaller of the two positive limits. Manager 3 and args 5
            // gives 3, and manager 0 and args 5 gives 5. If neither limit is positive, there is no
            // limit.
            var maxRetryCount = base.MaxRetryCount;

            if (rargs.MaxRetryCount > 0)
            {
                if (maxRetryCount > 0)
                {
                    maxRetryCount = Math.Min(maxRetryCount,rargs.MaxRetryCount);
                }
                else
                {
                    maxRetryCount = rargs.MaxRetryCount;
                }
            }

            // Only synchronous retry functions are checked against the per-type counter. Every
            // call is then also checked against the args' own CurrentRetryCount.
            if (maxRetryCount > 0 && !rargs.IsRetryFunctionAsync)
            {
                if (GetRetryCount(rargs) > maxRetryCount)
                {
                    return false;
                }
            }

            if (maxRetryCount <= 0)
            {
                return true;
            }

            return rargs.CurrentRetryCount <= maxRetryCount;
        }

        protected virtual void OnRetryNotSelected(RetryEventArgs rargs)
        {
            OnRetryNotSelected(ExceptionUtility.GetRealException(rargs.Exception),rargs.SilentRetry);
        }

        /// <summary>
        /// Does nothing here, so declining a retry has no side effect unless a subclass overrides
        /// this.
        /// </summary>
        protected override void OnRetryNotSelected(Exception ex,bool isSilentRetry)
        {
        }

        /// <summary>
        /// Calls whose retry functions share a runtime type also share one counter.
        /// </summary>
        public void InitializeRetryCount(RetryEventArgs rargs)
        {
            base.InitializeRetryCount(rargs.RetryFunction.GetType());
        }

        public void IncrementRetryCount(RetryEventArgs rargs)
        {
            base.IncrementRetryCount(rargs.RetryFunction.GetType());
        }

        public int GetRetryCount(RetryEventArgs rargs)
        {
            return base.GetRetryCount(rargs.RetryFunction.GetType());
        }
    }
}
