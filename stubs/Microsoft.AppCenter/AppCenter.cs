// Stand-in for the Microsoft.AppCenter package: AppCenter, with no service behind it.
namespace Microsoft.AppCenter
{
    /// <summary>
    /// Nothing is started or sent: the app is never configured against the service.
    /// </summary>
    public static class AppCenter
    {
        public static bool Configured => false;

        public static void SetUserId(string userId)
        {
        }
    }
}
