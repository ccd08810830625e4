/*
 * Code-behind that loads the page's compiled XAML and exposes its binding context as a typed view
 * model.
 */
using FreshMvvm;
using SOLMEREX.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLMEREX.Views.Settings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DownloadDataPage : BaseInitialPage
	{
		public DownloadDataPage()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Casts on every read, so it gives null when no binding context is set and throws
		/// InvalidCastException for another type.
		/// </summary>
		public DownloadDataPageModel ViewModel { get { return (DownloadDataPageModel)BindingContext; } }
	}
}
