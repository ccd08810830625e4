// Stand-in for the Syncfusion.Xamarin.SfPdfViewer package (not the real one). Nothing is parsed or
// rendered: the viewer keeps the document stream it is given, and exporting a page gives no image.
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        // The document last loaded (null when none).
        public Stream InputFileStream { get; set; }

        public void LoadDocument(Stream stream)
        {
            InputFileStream = stream;
        }

        // No page is rendered here: the image stream is empty.
        public Stream ExportAsImage(int pageIndex)
        {
            return new MemoryStream();
        }
    }
}
