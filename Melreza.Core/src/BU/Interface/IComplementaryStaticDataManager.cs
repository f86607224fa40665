using SyneRex.CoreShared.Managers;
using Melreza.Core.Models;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Reference lists for the complementary screens, only pulled from the server.
    /// </summary>
    public interface IComplementaryStaticDataManager : IBaseSyncOneWayManager<ComplementaryStaticDataEntity, string>
    {
        /// <summary>
        /// Returns the stored record with its child lists.
        /// </summary>
        Task<ComplementaryStaticDataEntity> GetFromUserLanguageCode();

        Task<bool> Download();
    }
}
