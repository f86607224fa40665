using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Config;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Herds of the operator and of the favourite contacts, with the free ear tags held in stock
    /// for each herd.
    /// </summary>
    public class TroupeauManager : ITroupeauManager
    {
        #region Private Member
        private ITroupeauRepository _troupeauRepository;
        private IBoucleRepository _boucleRepository;
        private IMelrezaManager _melrezaManager;
        #endregion

        #region Constructors
        public TroupeauManager(ITroupeauRepository troupeauRepository, IBoucleRepository boucleRepository, IMelrezaManager melrezaManager)
        {
            _troupeauRepository = troupeauRepository;
            _boucleRepository = boucleRepository;
            _melrezaManager = melrezaManager;
        }
        #endregion

        #region Synchronization

        /// <summary>
        /// Downloads the current operator's herds and stores them with their tag stock. A failure
        /// gives an unsuccessful response with an empty list, never null.
        /// </summary>
        public async Task<ResponseEntity<TroupeauEntity>> Download()
        {
            try
            {
                string xmlResult = await ApiClient.Connect(nameof(TroupeauEntity));
                ResponseEntity<TroupeauEntity> response = XmlParser<ResponseEntity<TroupeauEntity>>.XmlToObject(xmlResult, "ResponseEntity");
                if (response?.Success != true)
                {
                    return new ResponseEntity<TroupeauEntity> { Message = response?.Message, Success = false, ObjectList = new List<TroupeauEntity>() };
                }

                foreach (TroupeauEntity troupeau in response.ObjectList)
                {
                    response.Success &= await InsertOrUpdate(troupeau);
                    response.Success &= await SetBoucle(troupeau);
                }

                return response;
            }
            catch (SynchronizationException ex)
            {
                throw new SynchronizationException(GetType().Name, ex);
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return new ResponseEntity<TroupeauEntity> { Message = ex.Message, Success = false, ObjectList = new List<TroupeauEntity>() };
            }
        }

        /// <summary>
        /// Fetches a favourite contact's herds from the registry without saving them; a failure
        /// gives an empty list.
        /// </summary>
        public async Task<List<TroupeauEntity>> DownloadFromFavori(string numero_Operateur)
        {
            try
            {
                var response = await ApiClient.Connect<ResponseEntity<TroupeauEntity>>(nameof(TroupeauEntity) + "/", numero_Operateur);
                return response?.ObjectList ?? new List<TroupeauEntity>();
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return new List<TroupeauEntity>();
            }
        }

        /// <summary>
        /// Asks the common API which affiliation the herd belongs to; null when it cannot tell.
        /// </summary>
        public async Task<string> GetAffiliation(string troupeau)
        {
            try
            {
                var response = await ApiClient.ConnectJSON<StandardJsonResponse<string>>(nameof(TroupeauEntity) + "/", troupeau + "/Affiliation",
                    Enumerator.Method.GET, null, null, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);
                return response?.Success == true ? response.Data : null;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }
        }

        /// <summary>
        /// The registry's list becomes the herd's stock. Tags it no longer lists were used or
        /// withdrawn and are removed; a tag taken by a birth not yet sent keeps its state, so it is
        /// not offered twice.
        /// </summary>
        private async Task<bool> SetBoucle(TroupeauEntity troupeau)
        {
            bool success = true;
            var stock = (await _boucleRepository.GetAllAsync(true)).Where(b => b.NumeroTroupeau == troupeau.Id).ToList();

            foreach (BoucleEntity boucle in stock.Where(b => troupeau.BoucleList.All(n => n.Id != b.Id)))
            {
                success &= await _boucleRepository.DeleteAsync(boucle);
            }

            foreach (BoucleEntity boucle in troupeau.BoucleList.Where(n => !stock.Any(b => b.Id == n.Id && b.BoucleState == Enumerator.BoucleState.TO_BE_ADDED)))
            {
                boucle.NumeroTroupeau = troupeau.Id;
                boucle.BoucleState = Enumerator.BoucleState.NEW;
                success &= await _boucleRepository.InsertOrUpdateAsync(boucle, Enumerator.TransmitState.UpToDate);
            }

            return success;
        }
        #endregion

        public async Task<List<TroupeauEntity>> GetAll()
        {
            return (await _troupeauRepository.GetAllAsync()).ToList();
        }

        public async Task<TroupeauEntity> GetOne(string numero_De_Troupeau)
        {
            return await _troupeauRepository.GetByIdAsync(numero_De_Troupeau);
        }

        /// <summary>
        /// Adds the herd's animals, free tags and a status built from its stored IBR status. Null
        /// for an unknown herd.
        /// </summary>
        public async Task<TroupeauEntity> GetOneWithChildren(string numeroDeTroupeau)
        {
            var troupeau = await GetOne(numeroDeTroupeau);
            if (troupeau == null)
            {
                return null;
            }

            troupeau.MelrezaList = await _melrezaManager.GetAllByTroupeau(troupeau.Id);
            troupeau.BoucleList = (await _boucleRepository.GetAllAsync())
                .Where(b => b.NumeroTroupeau == troupeau.Id && b.BoucleState == Enumerator.BoucleState.NEW).ToList();
            troupeau.Status = new StatusEntity { Id = troupeau.Id, IBR = troupeau.Status_IBR };
            return troupeau;
        }

        public async Task<List<TroupeauEntity>> GetFromFavori(string numero_Operateur)
        {
            return (await _troupeauRepository.GetAllAsync()).Where(t => t.NumeroOperateur == numero_Operateur).ToList();
        }

        /// <summary>
        /// The free tag numbers of the herd; empty, never null, when there are none.
        /// </summary>
        public async Task<List<string>> GetBoucle(string id)
        {
            return (await _boucleRepository.GetAllAsync())
                .Where(b => b.NumeroTroupeau == id && b.BoucleState == Enumerator.BoucleState.NEW)
                .Select(b => b.Id).ToList();
        }

        public async Task<bool> RemoveBoucle(string boucle)
        {
            return await _boucleRepository.DeleteAsync(boucle);
        }

        public async Task SetNombreAnimal(string troupeau, int count)
        {
            var troupeauEntity = await GetOne(troupeau);
            if (troupeauEntity != null)
            {
                troupeauEntity.AnimalCount = count;
                await _troupeauRepository.UpdateAsync(troupeauEntity);
            }
        }

        /// <summary>
        /// Herds come from the registry and are never pushed, so they are stored as up to date.
        /// </summary>
        public async Task<bool> InsertOrUpdate(TroupeauEntity troupeau)
        {
            return await _troupeauRepository.InsertOrUpdateAsync(troupeau, Enumerator.TransmitState.UpToDate);
        }

        public async Task<bool> InsertOrUpdate(List<TroupeauEntity> troupeauList)
        {
            bool success = true;
            foreach (TroupeauEntity troupeau in troupeauList)
            {
                success &= await InsertOrUpdate(troupeau);
            }
            return success;
        }
    }
}
