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
            BackgroundTask.Event += ehPass;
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
            }
        }
    }
}
