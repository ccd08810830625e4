/*
 * Gives a test a Forms runtime in which the app can run without a device. The constructor
 * initialises Forms, registers an IAndroidMethods that only counts CloseApp calls, and records and
 * answers every page alert. Start then builds and starts App. The page, page-model and alert
 * helpers poll through WaitUntil because the app's handlers finish on pool threads. Dispose drops
 * the alert subscription, so a disposed instance stops answering alerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLMEREX.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace SOLMEREX.Tests
{
    // What the Android head does for the app in a test: starts it, shows its main page, answers its
    // alerts (yes, unless told no) and hands it the platform service.
    internal sealed class TestPlatform : IDisposable
    {
        /// <summary>
        /// Static, so the count adds up over every TestPlatform and test in the run.
        /// </summary>
        public static int CloseAppCalls;

        private sealed class AndroidMethods : IAndroidMethods
        {
            public void CloseApp() { Interlocked.Increment(ref CloseAppCalls); }
        }

        private readonly List<AlertArguments> m_lstAlerts = new List<AlertArguments>();

        public bool Accept { get; set; } = true;
        public App App { get; private set; }

        public TestPlatform()
        {
            // The app's async void handlers go on in the thread pool, as they would after a platform's UI loop
            SynchronizationContext.SetSynchronizationContext(null);
            Forms.Init();
            DependencyService.Register<IAndroidMethods, AndroidMethods>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) =>
            {
                lock (m_lstAlerts)
                    m_lstAlerts.Add(a);
                // Accept is read as each alert arrives, so changing it affects only later alerts.
                a.SetResult(Accept);
            });
        }

        public App Start()
        {
            App = new App();
            App.SendStart();
            return App;
        }

        public string MainContainer { get { return ((FreshMvvm.FreshNavigationContainer)App.MainPage).NavigationServiceName; } }

        public Page CurrentPage { get { return ((NavigationPage)App.MainPage).CurrentPage; } }

        public T PageModel<T>() where T : class
        {
            // Polls because the page model is set on a pool thread, and fails after 15 seconds if
            // it never becomes a T.
            WaitUntil(() => CurrentPage.BindingContext is T);
            return (T)CurrentPage.BindingContext;
        }

        public List<string> Messages
        {
            get { lock (m_lstAlerts) return m_lstAlerts.Select(a => a.Message).ToList(); }
        }

        public AlertArguments WaitForAlert(string strMessage)
        {
            WaitUntil(() => Messages.Contains(strMessage), "alert \"" + strMessage + "\"; seen: " + string.Join(" | ", Messages));
            lock (m_lstAlerts)
                return m_lstAlerts.Last(a => a.Message == strMessage);
        }

        public static void WaitUntil(Func<bool> fnCondition, string strWhat = "condition")
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(15);
            // The condition is checked first, so one that already holds returns at once. Otherwise
            // it is polled every 20 ms, and Assert.Fail ends the test after 15 seconds.
            while (!fnCondition())
            {
                if (DateTime.Now > dtEnd)
                    Assert.Fail("Timed out waiting for " + strWhat);
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        }
    }
}
