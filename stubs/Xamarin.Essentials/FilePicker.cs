// Stand-in for Xamarin.Essentials FilePicker, PickOptions, FilePickerFileType and FileResult (not the
// real package). The picker is device UI: a pick returns the files that a caller (a test or the example)
// said with PickNext that the user picks next, once; with none said, it ends as the real one ends when the
// user cancels: null.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FilePicker
    {
        private static List<FileResult> m_lstNext;

        // What the user picks on the device's picker next time it is shown.
        public static void PickNext(params string[] arrFullPaths)
        {
            m_lstNext = arrFullPaths.Select(s => new FileResult(s)).ToList();
        }

        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            return Task.FromResult(PickMultipleAsync(options).Result?.FirstOrDefault());
        }

        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            IEnumerable<FileResult> ieFiles = Interlocked.Exchange(ref m_lstNext, null);
            return Task.FromResult(ieFiles);
        }
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FilePickerFileType
    {
        public static readonly FilePickerFileType Images = new FilePickerFileType();
        public static readonly FilePickerFileType Pdf = new FilePickerFileType();

        private FilePickerFileType()
        {
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName
        {
            get { return Path.GetFileName(FullPath); }
        }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }
}
