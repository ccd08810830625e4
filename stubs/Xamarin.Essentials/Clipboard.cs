// Stand-in for Xamarin.Essentials Clipboard (not the real package): no device clipboard here, so the
// text is held in memory for as long as the process runs.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        private static volatile string ms_strText;

        public static bool HasText
        {
            get { return !string.IsNullOrEmpty(ms_strText); }
        }

        public static Task SetTextAsync(string text)
        {
            ms_strText = text;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync()
        {
            return Task.FromResult(ms_strText);
        }
    }
}
