using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification.Response;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for CeriseXmlStatusEntity rows keyed by string; all data access comes from
    /// BaseLocalRepository over the injected ISqLite.
    /// </summary>
    public class CeriseXmlStatusRepository : BaseLocalRepository<CeriseXmlStatusEntity, string>, ICeriseXmlStatusRepository
    {
        public CeriseXmlStatusRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
