// Stand-in for the Rg.Plugins.Popup package: the popup animations the pages declare in XAML, kept as settings.
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// Durations in milliseconds and easings of the way in and the way out.
    /// </summary>
    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }

        public uint DurationOut { get; set; }

        public Easing EasingIn { get; set; }

        public Easing EasingOut { get; set; }
    }

    /// <summary>
    /// The side the popup comes in from and leaves by.
    /// </summary>
    public class MoveAnimation : BaseAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }
    }

    /// <summary>
    /// The scale the popup starts from and shrinks to.
    /// </summary>
    public class ScaleAnimation : MoveAnimation
    {
        public double ScaleIn { get; set; }

        public double ScaleOut { get; set; }
    }
}
