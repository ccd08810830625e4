// Stand-in for Xamarin.Essentials FilePicker, PickOptions, FilePickerFileType and FileResult (not the
// real package). The picker is device UI that nobody answers here, so every pick ends as the real one
// ends when the user cancels: null.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            return Task.FromResult<FileResult>(null);
        }

        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            return Task.FromResult<IEnumerable<FileResult>>(null);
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
