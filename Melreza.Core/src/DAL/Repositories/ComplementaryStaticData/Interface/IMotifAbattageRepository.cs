using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of slaughter reasons (string key).
    /// </summary>
    public interface IMotifAbattageRepository : IBaseLocalRepository<MotifAbattage, string>
    {
    }
}
