/*
 * Reads, stores and downloads TroupeauEntity records and their boucle strings, either by herd
 * number or by a favori operator number. Download wraps its result in a ResponseEntity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyneRex.CoreShared.Models;
using Melreza.Core.Models;

namespace Melreza.Core.BU.Interface
{
    public interface ITroupeauManager
    {
        Task<List<TroupeauEntity>> GetAll();

        /// <summary>
        /// Returns the boucle numbers of the herd as plain strings.
        /// </summary>
        Task<List<string>> GetBoucle(string id);

        Task<bool> InsertOrUpdate(TroupeauEntity troupeau);

        Task<bool> InsertOrUpdate(List<TroupeauEntity> troupeauList);

        Task<ResponseEntity<TroupeauEntity>> Download();

        Task<List<TroupeauEntity>> GetFromFavori(string numero_Operateur);

        Task<List<TroupeauEntity>> DownloadFromFavori(string numero_Operateur);

        Task SetNombreAnimal(string troupeau, int count);

        Task<TroupeauEntity> GetOne(string numero_De_Troupeau);

        /// <summary>
        /// Takes only the boucle, with no herd number, to identify what to remove.
        /// </summary>
        Task<bool> RemoveBoucle(string boucle);

        Task<TroupeauEntity> GetOneWithChildren(string numeroDeTroupeau);

        Task<string> GetAffiliation(string troupeau);
    }
}
