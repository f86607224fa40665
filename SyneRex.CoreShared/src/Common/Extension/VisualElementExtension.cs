using Xamarin.Forms;

namespace SyneRex.CoreShared.Common.Extension
{
    /// <summary>
    /// VisualElement extensions
    /// </summary>
    public static class VisualElementExtension
    {
        /// <summary>
        /// Get coordinates of <paramref name="element"/>
        /// </summary>
        /// <param name="element"></param>
        /// <param name="realY"></param>
        /// <param name="realX"></param>
        public static void GetRealCoordinate(this VisualElement element, out double realY, out double realX)
        {
            // The out parameters are in Y, X order. Callers must pass them in that order.
            realX = 0;
            realY = 0;

            // This walks up while the parent is a VisualElement. The topmost VisualElement's own X
            // and Y are never added, and an element without a VisualElement parent yields (0, 0).
            for (var e = element; e is VisualElement && e.Parent is VisualElement tempParent; e = tempParent)
            {
                realX += e.X;
                realY += e.Y;
            }
        }
    }


}
