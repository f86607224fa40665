using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of colostrum quantities (string key).
    /// </summary>
    public interface IColostrumQuantite : IBaseLocalRepository<ColostrumQuantite, string>
    {
    }
}
