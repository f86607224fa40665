using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for ATAccount rows keyed by int; all data access comes from BaseLocalRepository
    /// over the injected ISqLite.
    /// </summary>
    public class UserFacturationRepository : BaseLocalRepository<ATAccount, int>, IUserFacturationRepository
    {
        public UserFacturationRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
