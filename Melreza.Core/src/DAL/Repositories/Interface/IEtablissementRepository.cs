using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of establishments of operators (string key).
    /// </summary>
    public interface IEtablissementRepository : IBaseLocalRepository<EtablissementEntity, string>
    {
    }
}
