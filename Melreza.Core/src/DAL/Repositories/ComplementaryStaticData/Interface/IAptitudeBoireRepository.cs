using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of drinking-ability options (string key).
    /// </summary>
    public interface IAptitudeBoireRepository : IBaseLocalRepository<AptitudeBoire, string>
    {
    }
}
