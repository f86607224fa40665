using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of age-at-disappearance options (string key).
    /// </summary>
    public interface IAgeDisparitionRepository : IBaseLocalRepository<AgeDisparition, string>
    {
    }
}
