/*
 * Holds the primary and fallback API base URLs, the application header value and the per-platform
 * database change versions.
 */
namespace SyneRex.CoreShared.Config
{
    public interface IVelvalinConfiguration
    {
        string BaseApiUrl { get; }
        string BaseApiUrlFallback { get; }
        string CommonApiUrl { get; }
        string CommonApiUrlFallback { get; }
        string Application { get; }
        int DatabaseiOSChangeVersion { get; }
        int DatabaseAndroidChangeVersion { get; }
    }
}
