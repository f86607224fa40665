using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of sale reasons (string key).
    /// </summary>
    public interface IMotifVenteRepository : IBaseLocalRepository<MotifVente, string>
    {
    }
}
