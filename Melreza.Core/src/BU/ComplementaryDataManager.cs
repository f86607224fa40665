/*
 * Manages complementary data records keyed by Guid, using the base sync manager for storage and
 * adding a lookup by notification id.
 */
using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace Melreza.Core.BU
{
    public class ComplementaryDataManager : BaseSyncManager<ComplementaryDataEntity, Guid>, IComplementaryDataManager
    {
        public ComplementaryDataManager(IComplementaryDataRepository complementaryDataRepository)
            : base(complementaryDataRepository)
        {

        }

        public async Task<IEnumerable<ComplementaryDataEntity>> GetByMovementId(Guid id)
        {
            // The filter runs in memory over the full GetAll result; an id with no match gives an
            // empty sequence.
            return (await GetAll()).Where(aw => aw.NotificationId == id);
        }
    }
}
