namespace Melreza.Core.Service.Interface
{
    public interface IUpdateService
    {   /// <summary>
        /// Return setting bundleId
        /// </summary>
        /// <returns>current assembly bundle id</returns>
        string GetBundleId();

        /// <summary>
        /// Check if app has update
        /// </summary>
        /// <param name="currentVersion"></param>
        /// <returns>wether there is an update</returns>
        bool IsUpdateAvailable(string currentVersion);

        /// <summary>
        /// Send user to app store
        /// </summary>
        /// <param name="langue"></param>
        void GoToStore(string langue);
    }
}
