/*
 * Lists ATAccount entries for facturation and downloads them, with Download returning a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melreza.Core.Models;

namespace Melreza.Core.BU.Interface
{
    public interface IUserFacturationListManager
    {
        Task<List<ATAccount>> GetAllFacturationList();

        Task<bool> Download();
    }
}
