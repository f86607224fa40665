using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models.ComplementaryStaticData;

namespace Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface
{
    /// <summary>
    /// Local store of colostrum comments (string key).
    /// </summary>
    public interface IColostrumCommentaire : IBaseLocalRepository<ColostrumCommentaire, string>
    {
    }
}
