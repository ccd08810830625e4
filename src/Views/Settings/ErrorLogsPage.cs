/*
 * Shows debug log entries in a grid and offers a secondary "Clear" toolbar action, backed by a
 * page model that loads and deletes those logs. The toolbar item binds by name to the model's
 * ClearCommand through the BindingContext. A row tap passes its log to PromptLog, which shows the
 * message and can copy it to the clipboard. Init loads the list after a short delay. Clear deletes
 * past logs and then reloads. Failures in either path appear as alerts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static SOLMEREX.Form_Creator.DynamicFormGen;

using SOLMEREX.Models;
using SOLMEREX.Views;
using SOLMEREX.Views.Forms;

namespace SOLMEREX.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorLogsPage : BaseFormPage
    {
        public ErrorLogsPage()
        {
            InitializeComponent();

            ToolbarItem clearItem = new ToolbarItem
            {
                Text = "Clear",
                Order = ToolbarItemOrder.Secondary
            };
            // The path resolves against the BindingContext, so the command only works once an
            // ErrorLogsPageModel is set as context.
            clearItem.SetBinding(MenuItem.CommandProperty, "ClearCommand");
            this.ToolbarItems.Add(clearItem);
        }

        /// <summary>
        /// A plain cast: it throws if the context is another type and returns null if none is set.
        /// </summary>
        public ErrorLogsPageModel ViewModel { get { return (ErrorLogsPageModel)this.BindingContext; } }

        void DgErrorLogs_GridTapped(object sender, Syncfusion.SfDataGrid.XForms.GridTappedEventArgs e)
        {
            // Taps whose row data is not a DebugLog are ignored.
            if (e.RowData != null && e.RowData is DebugLog)
            {
                DebugLog lLog = (DebugLog)e.RowData;
                ViewModel.PromptLog(lLog);
            }
        }
    }
    public class ErrorLogsPageModel : BasePageModel
    {
        List<DebugLog> m_lstErrorLogs = new List<DebugLog>();

        public List<DebugLog> ErrorLogs
        {
            get { return m_lstErrorLogs; }
            set
            {
                m_lstErrorLogs = value;
                // Only reassigning the list raises the notification; changes made inside the
                // existing list are not announced.
                RaisePropertyChanged("ErrorLogs");
            }
        }

        public Command ClearCommand { get; }

        public ErrorLogsPageModel()
        {
            ClearCommand = new Command(Clear);
        }
        /// <summary>
        /// As async void, callers cannot await loading, so errors are caught here and shown
        /// instead.
        /// </summary>
        public override async void Init(object initData)
        {
            await System.Threading.Tasks.Task.Delay(10);
            base.Init(initData);
            try
            {
                ErrorLogs = await SOLMEREX.Form_Creator.DynamicFormGen.DebugLog.GetDebugLogs();
             
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "OK");
            }
        }

        public async void PromptLog(DebugLog lLog)
        {
            bool copy = await CoreMethods.DisplayAlert("Log", lLog.Message(), "Copy To Clipboard", "Close");
            if (copy)
            {
                await Xamarin.Essentials.Clipboard.SetTextAsync(lLog.Message());
            }
        }
        async void Clear()
        {
            try
            {
                await SOLMEREX.Form_Creator.DynamicFormGen.DebugLog.DeletePastLogs();
                ErrorLogs = await SOLMEREX.Form_Creator.DynamicFormGen.DebugLog.GetDebugLogs();
                await CoreMethods.DisplayAlert("Alert", "Cleared", "Ok");
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("Error", ex.Message, "Ok");
            }
        }
    }
}
