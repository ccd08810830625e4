/*
 * Holds app-wide constants and maps page model types to page types by rewriting the model type's
 * assembly-qualified name, so each model resolves to its view by naming convention alone.
 */
using System;
using System.IO;
using Xamarin.Forms;
using FreshMvvm;
using SOLMEREX.Views;
using Syncfusion.Licensing;
using Newtonsoft.Json;

namespace SOLMEREX
{
    public class MyDeclaration
    {

        public const string SyncfusionKey = "<SYNCFUSION_LICENSE_KEY>";
        
        public MyDeclaration()
        {
        }

        /// <summary>
        /// Computed once, when the type is initialized, so the database path is fixed under the
        /// per-user local application data folder.
        /// </summary>
        public static string SQLiteDatabase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QAMobileDB.db3");


    }

    public class MyNavigationContainerNames
    {

        public const string LoginContainer = "LoginContainer";
        public const string MainContainer = "MainContainer";

    }

    public class MyFreshPageModelMapper : IFreshPageModelMapper
    {
        public string GetPageTypeName(Type pageModelType)
        {
            // Example: "SOLMEREX.ViewModels.LoginViewModel, SOLMEREX" becomes
            // "SOLMEREX.Views.LoginPage, SOLMEREX"; the replacements apply to the whole string.
            string pageTypeName = pageModelType.AssemblyQualifiedName.Replace("ViewModels", "Views").Replace("PageModel", "Page").Replace("ViewModel", "Page");

            return pageTypeName;
        }


    }



}
