// Stand-in for Xamarin.Essentials Launcher, OpenFileRequest and ReadOnlyFile (not the real package).
// Opening a link or a file hands it to another app of the device; there is no device here, so the
// launcher opens nothing, records nothing and returns at once.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            return Task.CompletedTask;
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }
}
