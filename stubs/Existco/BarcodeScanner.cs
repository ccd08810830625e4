// Stand-in for Existco.Xamarin.HardwareBarcode (not the real package). A device, plain: it lists one
// internal scanner, and a scan happens only when a caller (a test or the example) calls Scan on the
// opened scanner, which it finds through BarcodeScanner.Current. BarcodeScanned is raised then, and only
// while the scanner is open and Enabled.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Existco.Xamarin.HardwareBarcode
{
    public enum DeviceType
    {
        InternalDevice,
        CommPort,
        USBHID
    }

    public class DeviceInfo
    {
        internal DeviceInfo(DeviceType dtType, string strID)
        {
            Type = dtType;
            ID = strID;
        }

        public DeviceType Type { get; }

        public string ID { get; }
    }

    public class ScannerSettings
    {
        public bool EnableQrCode { get; set; }
    }

    public class BarcodeScannedEventArgs : EventArgs
    {
        public BarcodeScannedEventArgs(string barcode, string symbology)
        {
            Barcode = barcode;
            Symbology = symbology;
        }

        public string Barcode { get; }

        public string Symbology { get; }
    }

    public class BarcodeScanner : IDisposable
    {
        private const string INTERNAL_SCANNER_ID = "internal";

        private bool m_blnOpen;
        private ScannerSettings m_ssSettings;

        // The scanner last opened and not yet disposed.
        public static BarcodeScanner Current { get; private set; }

        public event EventHandler<BarcodeScannedEventArgs> BarcodeScanned;

        public bool Enabled { get; set; }

        public static Task<List<DeviceInfo>> GetDevicesAsync()
        {
            return Task.FromResult(new List<DeviceInfo> { new DeviceInfo(DeviceType.InternalDevice, INTERNAL_SCANNER_ID) });
        }

        public Task OpenAsync(DeviceType dtType, string strID)
        {
            if (dtType != DeviceType.InternalDevice || strID != INTERNAL_SCANNER_ID)
                throw new InvalidOperationException("No scanner " + dtType + " " + strID);
            m_blnOpen = true;
            Current = this;
            return Task.CompletedTask;
        }

        public Task SetConfig(ScannerSettings ssSettings)
        {
            m_ssSettings = ssSettings;
            return Task.CompletedTask;
        }

        // What the scanner hardware does when it reads a code.
        public void Scan(string strBarcode, string strSymbology = "QRCode")
        {
            if (m_blnOpen && Enabled)
                BarcodeScanned?.Invoke(this, new BarcodeScannedEventArgs(strBarcode, strSymbology));
        }

        public void Dispose()
        {
            m_blnOpen = false;
            Enabled = false;
            if (Current == this)
                Current = null;
        }
    }
}
