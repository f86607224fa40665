/*
 * Looks up AccountEntity records for a given operator number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.Models
{
    public interface IAccountingManager
    {
        Task<IEnumerable<AccountEntity>> Search(string operatorNumber);
    }
}
