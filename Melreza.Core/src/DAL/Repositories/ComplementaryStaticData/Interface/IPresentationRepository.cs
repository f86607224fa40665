using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of presentation options (string key).
    /// </summary>
    public interface IPresentationRepository : IBaseLocalRepository<Presentation, string>
    {
    }
}
