/*
 * Runs one shared repeating job that raises the static Event once per cycle. It then waits for the
 * rest of SessionDuration, until EndTask cancels the current token source. StartTask creates a
 * fresh source and guards against a second loop, so it is the entry point rather than Start. Start
 * would reuse a source that may already be cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SOLMEREX.Helpers;

namespace SOLMEREX.Helpers
{
    public class BackgroundTask
    {
        public TimeSpan SessionDuration { get; set; }
        public bool IsRunning { get; private set; }
        public static BackgroundTask Instance { get; } = new BackgroundTask();
        public bool SessionActive { get; set; }
        public static event EventHandler Event;

        private CancellationTokenSource cancellation = new CancellationTokenSource();

        /// <summary>
        /// The loop captures this run's token once, so a later StartTask swapping the source does
        /// not affect it.
        /// </summary>
        public async void Start()
        {
            IsRunning = true;
            CancellationToken ctToken = cancellation.Token;

            await Task.Run(async () =>
            {

                while (IsRunning && !ctToken.IsCancellationRequested)
                {
                    try
                    {
                        DateTime start = DateTime.Now;

                        // A failing handler is logged and the loop keeps going, so one bad
                        // subscriber does not stop synchronisation.
                        try { Event?.Invoke(this, EventArgs.Empty); } catch (Exception ex) { Form_Creator.DynamicFormGen.DebugLog.ManageExceptions(ex); }
                        Console.WriteLine("Synchronized");

                        DateTime end = DateTime.Now;
                        TimeSpan syncDuration = end - start;

                        // Sync time counts against the period. With 5 minutes and a 20-second
                        // sync, it waits 4 minutes 40 seconds. A sync longer than the period gives
                        // zero, so the next one starts at once.
                        TimeSpan delay = (ctToken.IsCancellationRequested ? TimeSpan.Zero : SessionDuration) - syncDuration;
                        if (delay < TimeSpan.Zero)
                            delay = TimeSpan.Zero;

                        await Task.Delay(delay, ctToken);
                    }
                    catch (TaskCanceledException)
                    {
                        // An old loop cancelled after a restart has a token that differs from the
                        // new source's, so it does not clear IsRunning for the new run. Its
                        // cancelled token still ends its own loop.
                        if (ctToken == cancellation.Token)
                            IsRunning = false;
                    }
                }

                await Task.Delay(2500);
            });

        }

        public void StartTask()
        {
            if (IsRunning)
                return;
            // A new source is needed because a cancelled CancellationTokenSource cannot be reset.
            cancellation = new CancellationTokenSource();
            Start();
        }

        public void EndTask()
        {
            // IsRunning is cleared first so the loop stops even if it is between checks rather
            // than inside the delay.
            IsRunning = false;
            cancellation.Cancel();
        }
    }
}
