/*
 * Handles string-keyed boucle entities through the shared base manager and adds two
 * troupeau-scoped operations: one deletes every boucle whose NumeroTroupeau equals a troupeau's
 * Id, and the other lists that troupeau's boucles still in the NEW state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;

namespace Melreza.Core.BU
{
    public class BoucleManager : BaseManager<BoucleEntity,string>, IBoucleManager
    {
        public BoucleManager(IBoucleRepository repo) : base(repo)
        {

        }

        public async Task<bool> DeleteByTroupeau(TroupeauEntity troupeau)
        {
            var result = true;

            // Fetches all boucles and filters them in memory, so the cost grows with the whole
            // table rather than with one troupeau.
            var all = (await Repository.GetAllAsync(true)).Where(b => b.NumeroTroupeau == troupeau.Id);

            foreach (var item in all)
            {
                // Using &= keeps deleting after a failure, so the result is false if any delete
                // fails and true when nothing matches.
                result &= await this.Delete(item);
            }

            return result;
        }

        public async Task<List<BoucleEntity>> GetAllByTroupeau(string numeroTroupeau)
        {

            return (await this.Repository.GetAllAsync(false))
                .Where(b => b.NumeroTroupeau == numeroTroupeau && b.BoucleState == SyneRex.CoreShared.Common.Enum.Enumerator.BoucleState.NEW)
                .ToList();
        }
    }
}
