using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories.Interface
{
    /// <summary>
    /// Local store of application settings (string key).
    /// </summary>
    public interface ISettingRepository : IBaseLocalRepository<SettingEntity, string>
    {
    }
}
