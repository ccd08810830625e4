/*
 * Keeps one process-wide hardware barcode scanner in static state and forwards its scans to the
 * current page. Init disposes any earlier scanner, opens the first internal, serial-port or USB
 * HID device, applies the settings, and only then subscribes and enables it. Failures in Init and
 * SetSettings are swallowed, so after a failed Init HardwareScannerAvailable stays false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Existco.Xamarin.HardwareBarcode;
using Xamarin.Forms;

using SOLMEREX.Interface;

namespace SOLMEREX.Helpers
{
	abstract class HardwareScanner
	{
		private static BarcodeScanner ms_bsBarcodeScanner;


		public static bool HardwareScannerAvailable { get; private set; }



		private HardwareScanner()
		{
		}



		public static async Task Init(ScannerSettings ssSettings)
		{
			// Stop old scanner
			if (ms_bsBarcodeScanner != null)
			{
				// Unsubscribe before disposing so the static handler is not left attached to the
				// old instance when Init runs again.
				ms_bsBarcodeScanner.BarcodeScanned -= OnBarcodeScannedEvent;
				ms_bsBarcodeScanner.Dispose();
				ms_bsBarcodeScanner = null;
				HardwareScannerAvailable = false;
			}

			// Try opening device
			try
			{
				List<DeviceInfo> lstDevices = await BarcodeScanner.GetDevicesAsync();
				// Only the first device left after this filter is opened.
				lstDevices.RemoveAll(d => d.Type != DeviceType.InternalDevice && d.Type != DeviceType.CommPort && (d.Type != DeviceType.USBHID));
				if (lstDevices.Count > 0)
				{
					ms_bsBarcodeScanner = new BarcodeScanner();
					await ms_bsBarcodeScanner.OpenAsync(lstDevices[0].Type, lstDevices[0].ID);
					await ms_bsBarcodeScanner.SetConfig(ssSettings);
				}
			}
			catch (Exception ex)
			{
				// ignore, with no scanner kept
				ms_bsBarcodeScanner?.Dispose();
				ms_bsBarcodeScanner = null;
			}

			// Start taking barcodes
			if (ms_bsBarcodeScanner != null)
			{
				// Subscription happens only after open and config succeed, so a failed device
				// never raises events.
				ms_bsBarcodeScanner.BarcodeScanned += OnBarcodeScannedEvent;
				ms_bsBarcodeScanner.Enabled = true;
				HardwareScannerAvailable = true;
			}
		}
		public static async Task SetSettings(ScannerSettings ssSettings)
		{
			try
			{
				if (ms_bsBarcodeScanner != null)
				{
					await ms_bsBarcodeScanner.SetConfig(ssSettings);
				}
			}
			catch (Exception ex)
			{
				// ignore
			}
		}



		private static void OnBarcodeScannedEvent(object sender, BarcodeScannedEventArgs e)
		{
			IBarcodeListener ibBarcodeListener;
			string strTempBarcode;
			string strTempSymbology;

			strTempBarcode = e.Barcode.Replace("�", "");
			strTempSymbology = e.Symbology;

			// Show
			if (Application.Current.MainPage.Navigation.NavigationStack.Count >= 1)
			{
				// Only the binding context of the top page gets the barcode, and a page whose
				// context does not implement IBarcodeListener drops it.
				ibBarcodeListener = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1].BindingContext as IBarcodeListener;
				if (ibBarcodeListener != null)
				{
					ibBarcodeListener.BarcodeScanned(strTempBarcode, strTempSymbology);
				}
			}
		}
	}
}
