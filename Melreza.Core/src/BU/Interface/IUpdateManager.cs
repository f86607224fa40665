/*
 * Checks whether an app update exists and opens the store.
 */
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    public interface IUpdateManager
    {
        Task<bool> IsUpdateAvailable();

        void GoToStore();
    }
}
