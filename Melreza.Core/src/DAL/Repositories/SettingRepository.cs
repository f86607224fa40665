using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for SettingEntity rows keyed by string; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class SettingRepository : BaseLocalRepository<SettingEntity, string>, ISettingRepository
    {
        public SettingRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
