/*
 * Checks that BackgroundTask raises its static Event about every SessionDuration, keeps raising it
 * while a subscribed handler throws, runs a single loop after EndTask and StartTask are called
 * during a pass, and raises nothing more once IsRunning turns false.
 */
using System;
using System.Threading;
using SOLMEREX.Helpers;
using Xunit;

namespace SOLMEREX.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void BackgroundTaskRaisesItsEventEachIntervalUntilEndTask()
        {
            int intPasses = 0, intHeld = 0;
            ManualResetEventSlim mresHold = new ManualResetEventSlim(), mresFirst = new ManualResetEventSlim(), mresNext = new ManualResetEventSlim();
            EventHandler ehPass = (s, e) =>
            {
                Interlocked.Increment(ref intPasses);
                // Only passes that begin while mresHold is set block: the first waits on mresFirst
                // and every later one on mresNext, so the test can release them separately.
                if (mresHold.IsSet)
                    (Interlocked.Increment(ref intHeld) == 1 ? mresFirst : mresNext).Wait();
            };
            EventHandler ehFault = (s, e) => throw new InvalidOperationException("a handler's fault");
            BackgroundTask.Event += ehPass;
            BackgroundTask.Event += ehFault;
            try
            {
                BackgroundTask.Instance.SessionDuration = TimeSpan.FromMilliseconds(100);
                BackgroundTask.Instance.StartTask();
                // Reaching three passes with ehFault attached means a throwing subscriber does not
                // stop the loop.
                TestPlatform.WaitUntil(() => intPasses >= 3);

                // ended and started again during a pass (Settings opened and closed): the old loop stops and the
                // new one goes on alone, so one held pass holds them all
                BackgroundTask.Event -= ehFault;
                mresHold.Set();
                TestPlatform.WaitUntil(() => intHeld == 1);
                mresHold.Reset();
                BackgroundTask.Instance.EndTask();
                BackgroundTask.Instance.StartTask();
                mresFirst.Set();
                Thread.Sleep(300);
                mresHold.Set();
                Thread.Sleep(3000);
                // Had the old loop kept going beside the new one, each would have blocked in its
                // own held pass and intHeld would reach 3.
                Assert.Equal(2, intHeld);
                mresHold.Reset();
                mresNext.Set();

                BackgroundTask.Instance.EndTask();
                TestPlatform.WaitUntil(() => !BackgroundTask.Instance.IsRunning);
                int intAtEnd = intPasses;
                Thread.Sleep(300);
                Assert.Equal(intAtEnd, intPasses);
            }
            finally
            {
                // Releases any pass still blocked after a failed assertion, and takes the handlers
                // off the static event so later tests don't see them.
                mresFirst.Set();
                mresNext.Set();
                BackgroundTask.Event -= ehPass;
                BackgroundTask.Event -= ehFault;
            }
        }
    }
}
