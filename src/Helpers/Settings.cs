/*
 * SQLite-mapped settings row keyed by "Settings" by default, holding app icon bytes that GetIcon
 * exposes as an image, or null when none are stored.
 */
using SQLite;
using Xamarin.Forms;

namespace SOLMEREX.Helpers
{
    public class Settings
    {
        public ImageSource GetIcon()
        {
            ImageSource isReturnValue = null;
            // The factory builds a new MemoryStream on each read, so the image can be loaded more
            // than once.
            if (AppIcon != null) isReturnValue = ImageSource.FromStream(() => new System.IO.MemoryStream(AppIcon));
            return isReturnValue;
        }

        [PrimaryKey]
        public string SettingsID { get; set; } = "Settings";
        public byte[] AppIcon { get; set; } = null;
    }
}
