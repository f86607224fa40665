using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Disinfectant list keyed by int, only pulled from the server.
    /// </summary>
    public interface IDisinfectantManager : IBaseSyncOneWayManager<DisinfectantEntity, int>
    {
        Task<bool> Download();
    }
}
