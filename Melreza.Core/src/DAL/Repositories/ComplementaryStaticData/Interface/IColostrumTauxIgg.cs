using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of colostrum IgG rates (string key).
    /// </summary>
    public interface IColostrumTauxIgg : IBaseLocalRepository<ColostrumTauxIgg, string>
    {
    }
}
