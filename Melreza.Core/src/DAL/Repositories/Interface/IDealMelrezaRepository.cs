using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.Deal;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of bovines linked to a deal (string key).
    /// </summary>
    public interface IDealMelrezaRepository : IBaseLocalRepository<DealMelrezaEntity, string>
    {
    }
}
