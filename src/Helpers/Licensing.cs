using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

using Existco.Licensing;

namespace SOLMEREX.Helpers
{
	/// <summary>
	/// Holds the app-wide licensing state. Init must run before Licensing is read, because it stays
	/// null until then.
	/// </summary>
	public static class LicensingData
	{
		/// <summary>
		/// The license file to save.
		/// </summary>
		public const string LICENSE_FILE = @"LicenseFile.dat";

		/// <summary>
		/// The product guid.
		/// </summary>
		public const string PRODUCT_GUID = "00000000-0000-0000-0000-000000000000";

		/// <summary>
		/// The product public key.
		/// </summary>
		public const string PRODUCT_PUBLIC_KEY = "MIICCQKCAgCfFIJa6JUSUF3rjInlH7Tw1pBlk/75VY/Mcrb7HULSXH+WNcLutyZgc2OG1+U7qik7pUNh24HPt3kr0kHjrI1UnIN6Xbp/PNFeOX6aSizbwtw0NPedZjLx63r0OTk8v1xaCSPTDSU7OhNU+1C2uJL18ltamZHCMCClC9Wk/9h+CRFIDzitBRflSgPFuOUAtCAuXvcHQz/5AnIaBphjEB2TvSyU1qYONLudiDhcWfWt2mfaa4NexLY1tbkIgxNenkh4KR60GOWueYjeE9z3V54+6qi85+pvBExnhQz6fPXN5nKWgtE3h0mJgmfxtXXvdf88UjQovS9+VUMCNItJppDvM14SgTJX53GuMjiXkRr3nyXRqZWbR7486dTotBcHpcZIKLQElZ5F1h8c/Dczq+Ski8X7d5vcqENlZ/VUOxqlXpdsdUvqZA/0EuyYn4PdNGBvFA0goNfDCTAKSZgaVEC4n/HewL8IsZB933/17TlHbuwPwhau+obapdmA5orneXMAGgoXVwHTaBoRqVrKNUYqGD5yKWU3j9wmKHE9RD2ZmztvEL72/2evm72dzoYU4y8nRBE3sbngu3bdUtuDL7rOZxEbQcWkym9NGYw5NjOFvYbmvgKVCfaZsCdABr0hPb+txUWoSTglKJJFZVGAepP4lRiNCfelkUzMwLFgl2v5qwIDAQAB";

		/// <summary>
		/// The licensing and validation.
		/// </summary>
		public static Licensing Licensing { get; private set; }

		/// <summary>
		/// The license state.
		/// </summary>
		public static string LicenseState = "";

		/// <summary>
		/// Initialize the instance.
		/// </summary>
		public static async void Init()
		{
			// Friendly app tracking
			VersionTracking.Track();

			// Initialize licensing
			Licensing = new Licensing();
			// The platform label combines runtime platform and app version, e.g. "Android (2.1)".
			// Guid.Parse throws if PRODUCT_GUID is not a valid GUID.
			Licensing.Initialize(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), LICENSE_FILE), Guid.Parse(PRODUCT_GUID), AppSettings.DeviceName, Device.RuntimePlatform + " (" + VersionTracking.CurrentVersion + ")", PRODUCT_PUBLIC_KEY);

			// Perform license check
			try
			{
				// Init returns to its caller at this await, so the check may still be running. Any
				// exception from it is discarded here and never reaches the caller.
				await Licensing.CheckLicenseAsync();
			}
			catch (Exception Err)
			{
				// ignore
			}
		}
	}
}
