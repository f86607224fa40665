using Xamarin.Forms;

namespace SyneRex.CoreShared.Services
{
    /// <summary>
    /// This interface aim to set the color of the 
    /// status bar on a platform to platform basis
    /// </summary>
    public interface IStatusBarPlatformSpecific
    {
        /// <summary>
        /// Use to set the status bar color of your app
        /// </summary>
        void SetStatusBarColor(Color color);
    }
}
