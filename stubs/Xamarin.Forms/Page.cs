// Stand-in for Xamarin.Forms (not the real package): pages, navigation, the application, and the
// alerts that a page asks the platform for through MessagingCenter, as Xamarin.Forms does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Internals
{
    public class AlertArguments
    {
        public AlertArguments(string title, string message, string accept, string cancel)
        {
            Title = title; Message = message; Accept = accept; Cancel = cancel;
            Result = new TaskCompletionSource<bool>();
        }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string Accept { get; private set; }
        public string Cancel { get; private set; }
        public TaskCompletionSource<bool> Result { get; private set; }
        public void SetResult(bool result) { Result.TrySetResult(result); }
    }
}

namespace Xamarin.Forms
{
    public enum ToolbarItemOrder { Default, Primary, Secondary }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(MenuItem), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(MenuItem), null,
            propertyChanged: (b, o, n) => ((MenuItem)b).OnCommandChanged((ICommand)o, (ICommand)n));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(MenuItem), null);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(MenuItem), true);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create("IconImageSource", typeof(ImageSource), typeof(MenuItem), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public ImageSource IconImageSource { get { return (ImageSource)GetValue(IconImageSourceProperty); } set { SetValue(IconImageSourceProperty, value); } }
        public FileImageSource Icon { get { return IconImageSource as FileImageSource; } set { IconImageSource = value; } }
        public event EventHandler Clicked;

        private void OnCommandChanged(ICommand cmdOld, ICommand cmdNew)
        {
            if (cmdOld != null)
                cmdOld.CanExecuteChanged -= Command_CanExecuteChanged;
            if (cmdNew != null)
            {
                cmdNew.CanExecuteChanged += Command_CanExecuteChanged;
                Command_CanExecuteChanged(cmdNew, EventArgs.Empty);
            }
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            if (Command != null)
                IsEnabled = Command.CanExecute(CommandParameter);
        }

        // What a tap on the item does on a device.
        public void Activate()
        {
            if (!IsEnabled)
                return;
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name; Order = order; Priority = priority;
            if (icon != null)
                IconImageSource = ImageSource.FromFile(icon);
            if (activated != null)
                Clicked += (s, e) => activated();
        }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }

    public class Page : VisualElement
    {
        public const string AlertSignalName = "Xamarin.SendAlert";

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(Page), null);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create("IsBusy", typeof(bool), typeof(Page), false);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create("Padding", typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create("IconImageSource", typeof(ImageSource), typeof(Page), null);

        private readonly ElementCollection<ToolbarItem> m_ecToolbarItems;

        public Page() { m_ecToolbarItems = new ElementCollection<ToolbarItem>(this); }

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        /// <summary>
        /// IsBusy is only a stored value in this stub, unlike Xamarin.Forms, where setting it and
        /// showing a busy page send a busy signal through MessagingCenter so the platform can show
        /// an activity indicator.
        /// </summary>
        public bool IsBusy { get { return (bool)GetValue(IsBusyProperty); } set { SetValue(IsBusyProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public ImageSource IconImageSource { get { return (ImageSource)GetValue(IconImageSourceProperty); } set { SetValue(IconImageSourceProperty, value); } }
        public FileImageSource Icon { get { return IconImageSource as FileImageSource; } set { IconImageSource = value; } }
        public ImageSource BackgroundImageSource { get; set; }
        public IList<ToolbarItem> ToolbarItems { get { return m_ecToolbarItems; } }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        internal override IEnumerable<Element> LogicalChildrenInternal
        {
            get
            {
                foreach (ToolbarItem tiItem in m_ecToolbarItems)
                    yield return tiItem;
                if (NavigationPage.GetTitleView(this) is View vTitle)
                    yield return vTitle;
            }
        }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        /// <summary>
        /// Always false in this stub, unlike Xamarin.Forms, where a page shown modally (not the
        /// main page) pops itself off the modal stack here and returns true.
        /// </summary>
        protected virtual bool OnBackButtonPressed() { return false; }

        public void SendAppearing()
        {
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public void SendDisappearing()
        {
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() { return OnBackButtonPressed(); }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return DisplayAlert(title, message, null, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            AlertArguments aaArgs = new AlertArguments(title, message, accept, cancel);
            MessagingCenter.Send(this, AlertSignalName, aaArgs);
            return aaArgs.Result.Task;
        }

    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => { ((Element)b).Content_Changed((View)o, (View)n); });
        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<Element> LogicalChildrenInternal
        {
            get { return base.LogicalChildrenInternal.Concat(new Element[] { Content }); }
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
    }

    // The navigation of a NavigationPage (its stack) or of the application (modal stack only).
    internal sealed class NavigationImpl : INavigation
    {
        private readonly NavigationPage m_npOwner;

        public NavigationImpl(NavigationPage npOwner) { m_npOwner = npOwner; }

        private NavigationPage Owner
        {
            get
            {
                if (m_npOwner == null)
                    throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
                return m_npOwner;
            }
        }

        public IReadOnlyList<Page> NavigationStack { get { return m_npOwner == null ? new List<Page>() : m_npOwner.m_lstStack.ToList(); } }
        public Task PushAsync(Page page) { return Owner.PushAsync(page); }
        public Task PushAsync(Page page, bool animated) { return Owner.PushAsync(page, animated); }
        public Task<Page> PopAsync() { return Owner.PopAsync(); }
        public Task<Page> PopAsync(bool animated) { return Owner.PopAsync(animated); }
        public Task PushModalAsync(Page page) { return PushModalAsync(page, true); }
        public Task<Page> PopModalAsync() { return PopModalAsync(true); }

        /// <summary>
        /// The animated flag is ignored and the returned task is already complete, unlike
        /// Xamarin.Forms, where the platform shows the modal page, animated if asked, and the task
        /// completes only when the push is done.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            Application.Current.m_lstModal.Add(page);
            page.Parent = Application.Current;
            Application.Current.UpdateShown();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            List<Page> lstModal = Application.Current.m_lstModal;
            if (lstModal.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            Page pgTop = lstModal[lstModal.Count - 1];
            lstModal.RemoveAt(lstModal.Count - 1);
            Application.Current.UpdateShown();
            return Task.FromResult(pgTop);
        }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanged: (b, o, n) => { ((Element)b).Content_Changed((View)o, (View)n); });

        internal readonly List<Page> m_lstStack = new List<Page>();

        public NavigationPage() { NavigationProxy = new NavigationImpl(this); }

        public NavigationPage(Page root) : this()
        {
            m_lstStack.Add(root);
            root.Parent = this;
        }

        internal INavigation NavigationProxy { get; private set; }
        public Page CurrentPage { get { return m_lstStack.LastOrDefault(); } }
        public Page RootPage { get { return m_lstStack.FirstOrDefault(); } }

        internal override IEnumerable<Element> LogicalChildrenInternal { get { return base.LogicalChildrenInternal.Concat(m_lstStack); } }

        public static bool GetHasNavigationBar(BindableObject page) { return (bool)page.GetValue(HasNavigationBarProperty); }
        public static void SetHasNavigationBar(BindableObject page, bool value) { page.SetValue(HasNavigationBarProperty, value); }
        public static View GetTitleView(BindableObject bindable) { return (View)bindable.GetValue(TitleViewProperty); }
        public static void SetTitleView(BindableObject bindable, View value) { bindable.SetValue(TitleViewProperty, value); }

        public Task PushAsync(Page page) { return PushAsync(page, true); }

        /// <summary>
        /// The animated flag is ignored and the returned task is already complete, unlike
        /// Xamarin.Forms, where the platform animates the transition if asked and the task
        /// completes only when the push is done; this stub also raises no Pushed event.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            m_lstStack.Add(page);
            page.Parent = this;
            Application.Current?.UpdateShown();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() { return PopAsync(true); }

        /// <summary>
        /// The animated flag is ignored and the returned task is already complete, unlike
        /// Xamarin.Forms, where the task completes only after the platform finishes the pop; this
        /// stub also raises no Popped event.
        /// </summary>
        public Task<Page> PopAsync(bool animated)
        {
            if (m_lstStack.Count <= 1)
                return Task.FromResult<Page>(null);
            Page pgTop = CurrentPage;
            m_lstStack.RemoveAt(m_lstStack.Count - 1);
            Application.Current?.UpdateShown();
            return Task.FromResult(pgTop);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            if (m_lstStack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return false;
        }
    }

    public class Application : Element
    {
        private static Application ms_appCurrent;
        private Page m_pgMainPage;
        private ResourceDictionary m_rdResources;
        private bool m_blnShown;
        private List<Page> m_lstShownChain = new List<Page>();
        internal readonly List<Page> m_lstModal = new List<Page>();

        public Application()
        {
            ms_appCurrent = this;
            NavigationProxy = new NavigationImpl(null);
        }

        public static Application Current { get { return ms_appCurrent; } set { ms_appCurrent = value; } }

        internal INavigation NavigationProxy { get; private set; }
        /// <summary>
        /// Held only in memory in this stub, unlike Xamarin.Forms, where the dictionary is loaded
        /// from device storage and kept between runs once SavePropertiesAsync is called.
        /// </summary>
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public ResourceDictionary Resources
        {
            get { return m_rdResources ?? (m_rdResources = new ResourceDictionary()); }
            set { m_rdResources = value; }
        }

        internal ResourceDictionary ResourcesOrNull { get { return m_rdResources; } }

        public Page MainPage
        {
            get { return m_pgMainPage; }
            set
            {
                if (m_pgMainPage == value)
                    return;
                m_pgMainPage = value;
                if (value != null)
                    value.Parent = this;
                OnPropertyChanged(nameof(MainPage));
                UpdateShown();
            }
        }

        internal override IEnumerable<Element> LogicalChildrenInternal { get { return new Element[] { m_pgMainPage }.Concat(m_lstModal); } }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        // What the platform does when it starts showing the application (LoadApplication): the page on top appears.
        public void SendStart()
        {
            m_blnShown = true;
            UpdateShown();
            OnStart();
        }


        // The pages on screen: the top modal page or the main page, down through navigation pages to the current one.
        // Those that left get Disappearing, those that came get Appearing.
        internal void UpdateShown()
        {
            List<Page> lstChain = new List<Page>();
            Page pgTop = m_lstModal.Count > 0 ? m_lstModal[m_lstModal.Count - 1] : m_pgMainPage;
            while (m_blnShown && pgTop != null)
            {
                lstChain.Add(pgTop);
                pgTop = (pgTop as NavigationPage)?.CurrentPage;
            }
            List<Page> lstOld = m_lstShownChain;
            m_lstShownChain = lstChain;
            for (int i = lstOld.Count - 1; i >= 0; i--)
                if (!lstChain.Contains(lstOld[i]))
                    lstOld[i].SendDisappearing();
            foreach (Page pgPage in lstChain)
                if (!lstOld.Contains(pgPage))
                    pgPage.SendAppearing();
        }
    }
}
