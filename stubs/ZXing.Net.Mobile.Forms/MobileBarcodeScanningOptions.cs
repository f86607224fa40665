// Stand-in for the ZXing.Net.Mobile package: the scanning options and camera resolution types the app sets.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    /// <summary>
    /// Picks one of the camera's resolutions.
    /// </summary>
    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>
    /// How the camera image is decoded; kept as set, since the codes arrive already read.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
        public bool? TryHarder { get; set; }

        public bool? AutoRotate { get; set; }

        public bool? TryInverted { get; set; }

        public bool DisableAutofocus { get; set; }

        public bool UseNativeScanning { get; set; }

        public int DelayBetweenAnalyzingFrames { get; set; }

        public int DelayBetweenContinuousScans { get; set; }

        public string CharacterSet { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; }

        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }
}
