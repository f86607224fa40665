// Stand-in for the Xam.Plugin.Badge package: the app icon badge count, kept in memory.
using Plugin.Badge.Abstractions;

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        public static IBadge Current { get; } = new BadgeImplementation();
    }

    /// <summary>
    /// No launcher icon here: the count and title last set are kept for reading.
    /// </summary>
    public class BadgeImplementation : IBadge
    {
        public int Count { get; private set; }

        public string Title { get; private set; }

        public void SetBadge(int badgeNumber, string title = null)
        {
            Count = badgeNumber;
            Title = title;
        }
    }
}

namespace Plugin.Badge.Abstractions
{
    public interface IBadge
    {
        void SetBadge(int badgeNumber, string title = null);
    }
}
