/*
 * Contract for receiving a scanned barcode string together with its symbology name.
 */
namespace SOLMEREX.Interface
{
	internal interface IBarcodeListener
		{
		void BarcodeScanned (string strBarcode, string strSymbologyName);
		}
}
