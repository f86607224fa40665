// Stand-in for the Rg.Plugins.Popup package: PopupNavigation, the popup stack kept in memory.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>
        /// The popups shown, the last one on top.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        public static IReadOnlyList<PopupPage> PopupStack => Instance.PopupStack;
    }

    /// <summary>
    /// A popup pushed takes the main page as parent, as the package's platform does (so its
    /// Navigation reaches the app's pages) and appears; a popup popped disappears and leaves it.
    /// Nothing is animated.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _pile = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_pile)
                {
                    return _pile.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_pile)
            {
                _pile.Add(page);
            }
            page.Parent = Application.Current.MainPage;
            page.SendAppearing();
            page.SendAppearingAnimationEnd();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Throws when no popup is shown, as the package does: callers that may have been pushed
        /// as an ordinary page catch it and pop the page instead.
        /// </summary>
        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_pile)
            {
                page = _pile.LastOrDefault();
                if (page == null)
                {
                    throw new System.IndexOutOfRangeException("There is not page in PopupStack");
                }
                _pile.RemoveAt(_pile.Count - 1);
            }
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (PopupStack.Count > 0)
            {
                await PopAsync(animate);
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>
    /// The popup stack reached from any page's Navigation; every call goes to PopupNavigation.Instance.
    /// </summary>
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }

        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true)
        {
            return PopupNavigation.Instance.PopAllAsync(animate);
        }
    }
}
