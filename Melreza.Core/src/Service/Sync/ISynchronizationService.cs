/*
 * Checks whether the app is online, either synchronously as a bool or asynchronously, and starts a
 * timer.
 */
using System.Threading.Tasks;

namespace Melreza.Core.Service.Sync
{
    public interface ISynchronizationService
    {
        bool CheckOnline();

        Task StartTimer();

        Task CheckOnlineAsync();
    }
}
