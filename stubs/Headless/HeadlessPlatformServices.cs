// Stands in for the Android platform services that Forms.Init installs (Device.PlatformServices):
// main-thread dispatch, timers, named sizes, the animation ticker.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>
    /// Device.PlatformServices on this machine: everything "main thread" goes to the UiLoop.
    /// </summary>
    public sealed class HeadlessPlatformServices : IPlatformServices
    {
        public HeadlessPlatformServices(string runtimePlatform)
        {
            RuntimePlatform = runtimePlatform;
        }

        public UiLoop Loop { get; } = new UiLoop();

        public string RuntimePlatform { get; set; }

        /// <summary>
        /// Always Light here, where the Android service reports the device's current day or night
        /// theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public bool IsInvokeRequired => Thread.CurrentThread != Loop.Thread;

        public void BeginInvokeOnMainThread(Action action)
        {
            Loop.Post(_ => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            }
        }

        /// <summary>
        /// The sizes Android gives, in sp.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Gives Color.Default for every name, where Android looks the name up among its system
            // colours.
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // Every download fails here; the Android service fetches the URI over HTTP.
            return Task.FromException<Stream>(new NotSupportedException("No image download on the text screen: " + uri));
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotSupportedException("No isolated storage on the text screen.");
        }

        /// <summary>
        /// Each tick runs on the UI thread; the timer is re-armed after the callback returns true,
        /// so ticks never overlap.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Loop.PostQuiet(() =>
            {
                bool again;
                try
                {
                    again = callback();
                }
                catch
                {
                    timer.Dispose();
                    throw;
                }

                if (again)
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
        }

        public void OpenUriAction(Uri uri)
        {
            HeadlessForms.Terminal?.WriteLine("open: " + uri);
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // A fixed 100 by 20 for every view and constraint, where Android measures the view's
            // native renderer.
            return new SizeRequest(new Size(100, 20));
        }
    }
}
