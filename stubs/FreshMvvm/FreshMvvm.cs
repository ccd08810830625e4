// Stand-in for FreshMvvm (not the real package): a small working replacement with the members the app
// calls: page models bound to their pages by name, navigation containers found by name, and the core
// methods that push, pop, switch containers and show alerts.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IFreshPageModelMapper
    {
        string GetPageTypeName(Type pageModelType);
    }

    public class FreshPageModelMapper : IFreshPageModelMapper
    {
        public string GetPageTypeName(Type pageModelType)
        {
            return pageModelType.AssemblyQualifiedName.Replace("PageModel", "Page").Replace("ViewModel", "Page");
        }
    }

    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IPageModelCoreMethods CoreMethods { get; set; }
        public Page CurrentPage { get; set; }
        public FreshBasePageModel PreviousPageModel { get; set; }
        public string CurrentNavigationServiceName { get; set; }

        public virtual void Init(object initData) { }
        public virtual void ReverseInit(object returnedData) { }
        protected virtual void ViewIsAppearing(object sender, EventArgs e) { }
        protected virtual void ViewIsDisappearing(object sender, EventArgs e) { }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += (s, e) => ViewIsAppearing(s, e);
            page.Disappearing += (s, e) => ViewIsDisappearing(s, e);
        }
    }

    public static class FreshPageModelResolver
    {
        public static IFreshPageModelMapper PageModelMapper { get; set; } = new FreshPageModelMapper();

        public static Page ResolvePageModel<T>() where T : FreshBasePageModel
        {
            return ResolvePageModel<T>(null);
        }

        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel
        {
            // The page model comes from its parameterless constructor in this stub, unlike
            // FreshMvvm, which resolves it from its FreshIOC container, so no constructor
            // parameters are filled in.
            return ResolvePageModel(initData, Activator.CreateInstance<T>());
        }

        // The page named by the mapper, bound to the page model, which then gets its Init.
        public static Page ResolvePageModel(object data, FreshBasePageModel pageModel)
        {
            string strPageType = PageModelMapper.GetPageTypeName(pageModel.GetType());
            Type tPage = Type.GetType(strPageType);
            if (tPage == null)
                throw new Exception(strPageType + " not found");
            Page pgPage = (Page)Activator.CreateInstance(tPage);
            pageModel.WireEvents(pgPage);
            pageModel.CurrentPage = pgPage;
            pageModel.CoreMethods = new PageModelCoreMethods(pgPage, pageModel);
            pageModel.Init(data);
            pgPage.BindingContext = pageModel;
            return pgPage;
        }
    }

    public interface IFreshNavigationService
    {
        string NavigationServiceName { get; }
        Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true);
        Task PopPage(bool modal = false, bool animate = true);
    }

    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        /// <summary>
        /// Containers are kept by name in this static dictionary in this stub, while FreshMvvm
        /// registers each one in its FreshIOC container under that name.
        /// </summary>
        internal static readonly Dictionary<string, IFreshNavigationService> ms_dicServices = new Dictionary<string, IFreshNavigationService>();

        public FreshNavigationContainer(Page page) : this(page, "DefaultNavigationServiceName") { }

        public FreshNavigationContainer(Page page, string navigationPageName) : base(page)
        {
            NavigationServiceName = navigationPageName;
            if (page.BindingContext is FreshBasePageModel fbpmRoot)
                fbpmRoot.CurrentNavigationServiceName = navigationPageName;
            ms_dicServices[navigationPageName] = this;
        }

        public string NavigationServiceName { get; private set; }

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            if (modal)
                return Navigation.PushModalAsync(new NavigationPage(page), animate);
            return Navigation.PushAsync(page, animate);
        }

        public Task PopPage(bool modal = false, bool animate = true)
        {
            if (modal)
                return Navigation.PopModalAsync(animate);
            return Navigation.PopAsync(animate);
        }
    }

    public interface IPageModelCoreMethods
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopPageModel(object data, bool modal = false, bool animate = true);
        void SwitchOutRootNavigation(string navigationServiceName);
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        private readonly Page m_pgCurrent;
        private readonly FreshBasePageModel m_fbpmCurrent;

        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel)
        {
            m_pgCurrent = currentPage;
            m_fbpmCurrent = pageModel;
        }

        private IFreshNavigationService Navigation
        {
            get
            {
                IFreshNavigationService fnsService;
                if (m_fbpmCurrent.CurrentNavigationServiceName == null || !FreshNavigationContainer.ms_dicServices.TryGetValue(m_fbpmCurrent.CurrentNavigationServiceName, out fnsService))
                    throw new Exception("No navigation service found with name " + m_fbpmCurrent.CurrentNavigationServiceName);
                return fnsService;
            }
        }

        public Task DisplayAlert(string title, string message, string cancel) { return m_pgCurrent.DisplayAlert(title, message, cancel); }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) { return m_pgCurrent.DisplayAlert(title, message, accept, cancel); }

        public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel { return PushPageModel<T>(null, false, animate); }

        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            // The new page model is created directly here, unlike FreshMvvm, which resolves it
            // from FreshIOC with its dependencies.
            T tPageModel = Activator.CreateInstance<T>();
            tPageModel.CurrentNavigationServiceName = m_fbpmCurrent.CurrentNavigationServiceName;
            tPageModel.PreviousPageModel = m_fbpmCurrent;
            Page pgPage = FreshPageModelResolver.ResolvePageModel(data, tPageModel);
            await Navigation.PushPage(pgPage, tPageModel, modal, animate);
        }

        public Task PopPageModel(bool modal = false, bool animate = true) { return PopPageModel(null, modal, animate); }

        // Back to the page before; the data goes to its page model's ReverseInit.
        public async Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            await Navigation.PopPage(modal, animate);
            if (data != null && m_fbpmCurrent.PreviousPageModel != null)
                m_fbpmCurrent.PreviousPageModel.ReverseInit(data);
        }

        public void SwitchOutRootNavigation(string navigationServiceName)
        {
            IFreshNavigationService fnsService;
            if (!FreshNavigationContainer.ms_dicServices.TryGetValue(navigationServiceName, out fnsService))
                throw new Exception("No navigation service found with name " + navigationServiceName);
            Application.Current.MainPage = (Page)fnsService;
        }
    }
}
