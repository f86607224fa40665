using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of colostrum delays (string key).
    /// </summary>
    public interface IColostrumDelai : IBaseLocalRepository<ColostrumDelay, string>
    {
    }
}
