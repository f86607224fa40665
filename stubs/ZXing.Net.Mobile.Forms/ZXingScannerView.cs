// Stand-in for the ZXing.Net.Mobile.Forms package: ZXingScannerView, fed with the codes the device stand-in reads.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// The camera view of the scanner. With no camera here, the device stand-in hands each code the
    /// user shows to RaiseScanResult.
    /// </summary>
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; }

        public bool IsTorchOn { get; set; }

        public MobileBarcodeScanningOptions Options { get; set; }

        /// <summary>
        /// Reports a code read by the camera, on the caller's thread, only while the view scans and
        /// analyses and when its format is one the options look for (any, if they name none);
        /// returns whether it was reported.
        /// </summary>
        public bool RaiseScanResult(Result result)
        {
            var formats = Options?.PossibleFormats;
            if (!IsScanning || !IsAnalyzing || (formats != null && formats.Count > 0 && !formats.Contains(result.BarcodeFormat)))
            {
                return false;
            }
            OnScanResult?.Invoke(result);
            return true;
        }
    }
}
