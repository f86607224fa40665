using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of dairy format options (string key).
    /// </summary>
    public interface IFormatLaitierRepository : IBaseLocalRepository<FormatLaitier, string>
    {
    }
}
