using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of colostrum conservation options (string key).
    /// </summary>
    public interface IColostrumConservation : IBaseLocalRepository<ColostrumConservation, string>
    {
    }
}
