using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification.SubEntity;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for Party rows keyed by Guid; all data access comes from BaseLocalRepository
    /// over the injected ISqLite.
    /// </summary>
    public class PartyRepository : BaseLocalRepository<Party, Guid>, IPartyRepository
    {
        public PartyRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
