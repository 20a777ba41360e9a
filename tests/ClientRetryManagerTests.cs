/*
 * Drives ClientRetryManager through a subclass that answers the retry prompt with a preset
 * DialogResult and counts refusals, so no dialog is shown. Each RetryEventArgs gets a retry
 * function that increments the test's calls counter; xUnit builds a new class instance for every
 * test, so the counter starts at zero in each.
 */
using System;
using System.Windows.Forms;

using SyteVia.API.Common.Communication;
using SyteVia.API.Services.ClientRetry;
using Xunit;

namespace SyteVia.Tests
{
    public class ClientRetryManagerTests
    {
        private class TestRetryManager : ClientRetryManager
        {
            public DialogResult Answer = DialogResult.Retry;
            public int Refusals;

            public TestRetryManager() : base("", "")
            {
            }

            protected override DialogResult GetRetryConfirmation(RetryEventArgs rargs)
            {
                return Answer;
            }

            protected override void OnRetryNotSelected(Exception ex, bool isSilentRetry)
            {
                Refusals++;
            }
        }

        private int calls;

        private RetryEventArgs Failure(int currentRetryCount)
        {
            // The first retry returns 1, which the delay test expects as Result.
            return new RetryEventArgs(new TimeoutException(), currentRetryCount, delegate { return ++calls; });
        }

        /// <summary>
        /// Cases as expected here: a zero limit sets no bound, so with both limits zero even retry
        /// 100 runs. Otherwise the smaller positive limit applies: count 4 fails against limits 3
        /// and 5 in either order, while count 5 against a manager limit of 5 still runs.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 100, true)]
        [InlineData(0, 3, 4, false)]
        [InlineData(3, 5, 4, false)]
        [InlineData(5, 3, 4, false)]
        [InlineData(5, 0, 5, true)]
        public void RetriesStayWithinTheTighterLimit(int managerLimit, int callLimit, int currentRetryCount, bool retried)
        {
            TestRetryManager manager = new TestRetryManager { MaxRetryCount = managerLimit };
            RetryEventArgs rargs = Failure(currentRetryCount);
            rargs.MaxRetryCount = callLimit;

            Assert.Equal(retried, manager.AutoRetryAndShowMessage(rargs));
            // A refused retry must not run the call, and it must be reported exactly once through
            // OnRetryNotSelected.
            Assert.Equal(retried ? 1 : 0, calls);
            Assert.Equal(retried ? 0 : 1, manager.Refusals);
        }

        [Fact]
        public void HandledOrCancelledEventIsNotRetried()
        {
            TestRetryManager manager = new TestRetryManager();
            RetryEventArgs handled = Failure(1);
            handled.Handled = true;
            RetryEventArgs cancelled = Failure(1);
            cancelled.Cancel = true;

            // Neither flag may lead to a retry or a refusal report.
            Assert.False(manager.AutoRetryAndShowMessage(handled));
            Assert.False(manager.AutoRetryAndShowMessage(cancelled));
            Assert.Equal(0, calls);
            Assert.Equal(0, manager.Refusals);
        }

        [Fact]
        public void OnlyAnAnswerOfNoIsReportedAsRefused()
        {
            TestRetryManager manager = new TestRetryManager { Answer = DialogResult.No };
            Assert.False(manager.AutoRetryAndShowMessage(Failure(1)));
            Assert.Equal(1, manager.Refusals);

            // Cancel counts as neither a retry nor a refusal, so the refusal count stays at the
            // one from No.
            manager.Answer = DialogResult.Cancel;
            Assert.False(manager.AutoRetryAndShowMessage(Failure(1)));
            Assert.Equal(1, manager.Refusals);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void RetryWaitsAtLeastTheManagersDelayAndKeepsTheResult()
        {
            TestRetryManager manager = new TestRetryManager { RetryDelayTimeSpan = TimeSpan.FromMilliseconds(300) };
            RetryEventArgs rargs = Failure(1);
            // The call asks for 100 ms but the manager's 300 ms is larger; the test expects the
            // larger value written back into the event args.
            rargs.RetryDelayTimeSpan = TimeSpan.FromMilliseconds(100);

            Assert.True(manager.AutoRetryAndShowMessage(rargs));
            Assert.Equal(TimeSpan.FromMilliseconds(300), rargs.RetryDelayTimeSpan);
            Assert.Equal(1, rargs.Result);
            Assert.True(rargs.Handled);
        }
    }
}
