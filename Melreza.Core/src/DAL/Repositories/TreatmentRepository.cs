using SyneRex.CoreShared.Data;
using SyneRex.CoreShared.LocalRepository;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification.SubEntity;
using System;

namespace Melreza.Core.DAL.Repositories
{
    /// <summary>
    /// Local store for Treatment rows keyed by Guid; all data access comes from BaseLocalRepository
    /// over the injected ISqLite.
    /// </summary>
    public class TreatmentRepository : BaseLocalRepository<Treatment, Guid>, ITreatmentRepository
    {
        public TreatmentRepository(ISqLite sqlite) : base(sqlite)
        {
        }
    }
}
