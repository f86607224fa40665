namespace Melreza.Core.Views.Control
{
    using Xamarin.Forms;

    /// <summary>
    /// The frame with gradient background class
    /// </summary>
    public class FrameWithGradientBackground : Frame
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameWithGradientBackground"/> class.
        /// </summary>
        public FrameWithGradientBackground() => this.CornerRadius = 22;
    }
}
