/*
 * Two sync entry points, DoSync and SoftSyncky, each returning a bool.
 */
using System.Threading.Tasks;

namespace Melreza.Core.Service.Interface
{
    public interface ISyncService
    {
        Task<bool> DoSync();

        Task<bool> SoftSyncky();
    }
}
