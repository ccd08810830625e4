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
            int intPasses = 0;
            EventHandler ehPass = (s, e) => Interlocked.Increment(ref intPasses);
            EventHandler ehFault = (s, e) => throw new InvalidOperationException("a handler's fault");
            BackgroundTask.Event += ehPass;
            BackgroundTask.Event += ehFault;
            try
            {
                BackgroundTask.Instance.SessionDuration = TimeSpan.FromMilliseconds(100);
                BackgroundTask.Instance.StartTask();
                TestPlatform.WaitUntil(() => intPasses >= 3);

                BackgroundTask.Instance.EndTask();
                TestPlatform.WaitUntil(() => !BackgroundTask.Instance.IsRunning);
                int intAtEnd = intPasses;
                Thread.Sleep(300);
                Assert.Equal(intAtEnd, intPasses);
            }
            finally
            {
                BackgroundTask.Event -= ehPass;
                BackgroundTask.Event -= ehFault;
            }
        }
    }
}
