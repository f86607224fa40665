/*
 * Fetches animal status records from the server on several routes and stores them through the
 * status repository. It returns the first status, a yes/no immobility answer or an overall success
 * flag, depending on the method. Every download parses a ResponseEntity XML reply, and all except
 * the immobility check save the returned statuses with the default TRANSMIT state. Failures are
 * turned into null or false inside each method, except in the herd-wide download, which rethrows
 * synchronization errors.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using Melreza.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    public class StatusManager : IStatusManager
    {
        #region Private Member      
        private IStatusRepository _statusRepository;
        #endregion

        #region Constructors
        public StatusManager(IStatusRepository statusRepository)
        {
            _statusRepository = statusRepository;
        }
        #endregion

        #region Synchronization


        /// <summary>
        /// Download DATA from API
        /// </summary>
        /// <returns>Downloaded status, or null on failure</returns>
        public async Task<StatusEntity> Download<T>(string id)
        {
            try
            {

                // The route combines the type argument's name with the id; for example, T =
                // MelrezaEntity and id "42" give "StatusEntity/MelrezaEntity/42".
                string xmlResult = await ApiClient.Connect("StatusEntity/" + typeof(T).Name + "/" +id);
                ResponseEntity<StatusEntity> response = XmlParser<ResponseEntity<StatusEntity>>.XmlToObject(xmlResult, "ResponseEntity");
                // The reply is saved only if the server reported success, and a status is returned
                // only if that save succeeded. Otherwise, or on any exception, null comes back.
                bool check = response.Success;
                if (check)
                    check = await InsertOrUpdateAsync(response.ObjectList);

                if (check)
                {
                    // Only the first status is returned, though every status in the reply was
                    // saved.
                    return response.ObjectList[0];
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Download DATA from API
        /// </summary>
        /// <returns>Downloaded status, or null on failure</returns>
        public async Task<StatusEntity> DownloadOne(string melreza)
        {
            try
            {
                // Uses the fixed MelrezaEntity route and otherwise behaves like Download<T>(id).
                string xmlResult = await ApiClient.Connect("StatusEntity/MelrezaEntity/" + melreza);
                ResponseEntity<StatusEntity> response = XmlParser<ResponseEntity<StatusEntity>>.XmlToObject(xmlResult, "ResponseEntity");
                bool check = response.Success;
                if (check)
                    check = await InsertOrUpdateAsync(response.ObjectList);

                if (check)
                {
                    return response.ObjectList[0];
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Download DATA from API
        /// </summary>
        /// <returns>Whether the animal is immobilized at the given date</returns>
        public async Task<bool> DownloadOneImmobilityStatus(string melreza, string troupeau, string date)
        {
            try
            {
                // For animal "M1", herd "T1" and date "d", the route is
                // "StatusEntity/M1/MelrezaImmobilized/T1/AtThisTime/d". The date string is
                // inserted as given, with no formatting.
                string xmlResult = await ApiClient.Connect("StatusEntity/" + melreza + "/MelrezaImmobilized/" + troupeau + "/AtThisTime/" + date);
                ResponseEntity<StatusEntity> response = XmlParser<ResponseEntity<StatusEntity>>.XmlToObject(xmlResult, "ResponseEntity");
                if (response.Success)
                {
                    // Immobility is read from the message text, compared case-sensitively with
                    // "StatusImmobilized", and nothing is saved. A failed reply or an exception
                    // also gives false, so false does not tell "not immobilized" apart from an
                    // error.
                    if (response.Message == "StatusImmobilized")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                { return false; }

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Download DATA from API
        /// </summary>
        /// <returns>Success of the synchronization</returns>
        public async Task<bool> Download<T>(List<TroupeauEntity> troupeauList)
        {
            try
            {
                bool check = true;
                int total = 0;

                // Total is the number of animals over all herds; for example, herds of 3 and 5
                // animals give 8 requests.
                foreach (TroupeauEntity troupeau in troupeauList)
                {
                    total += troupeau.MelrezaList.Count;
                }
                AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
                AppContainer.Container.Resolve<LoadingInfo>().Total = total;
                AppContainer.Container.Resolve<LoadingInfo>().Process = "status";

                foreach (TroupeauEntity troupeau in troupeauList)
                {
                    foreach (MelrezaEntity melreza in troupeau.MelrezaList)
                    {
                        string xmlResult = await ApiClient.Connect("StatusEntity/MelrezaEntity/" + melreza.Id + "");
                        ResponseEntity<StatusEntity> response = XmlParser<ResponseEntity<StatusEntity>>.XmlToObject(xmlResult, "ResponseEntity");

                        // A reply without success is skipped: it neither advances the progress nor
                        // changes the result, so Percent can end below Total.
                        if (response.Success)
                        {
                            AppContainer.Container.Resolve<LoadingInfo>().Percent += 1;
                            check &= response.Success;
                            // Only a failed save can make the result false here.
                            check &= await InsertOrUpdateAsync(response.ObjectList);
                        }
                    }

                }


                return check;
            }
            catch (Exception wex)
            {
                // Synchronization errors are rethrown wrapped with this manager's type name, and
                // any other exception stops the remaining animals and returns false.
                if (wex is SynchronizationException) throw new SynchronizationException(GetType().Name, wex);
                else
                    return false;
            }
        }
        #endregion

        public async Task<StatusEntity> GetOne(string id)
        {
            return await _statusRepository.GetByIdAsync(id);
        }

        /// <summary>
        /// Empty input returns true, and each entity is saved even after an earlier failure, since
        /// &amp;= on bool always evaluates its right side.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(IEnumerable<StatusEntity> entityList, Enumerator.TransmitState state = Enumerator.TransmitState.TRANSMIT)
        {
            bool success = true;
            foreach (var entity in entityList)
            {
                success &= await _statusRepository.InsertOrUpdateAsync(entity, state);
            }
            return success;
        }
        /// <summary>
        /// Single-entity form with the same default TRANSMIT state.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(StatusEntity entity, Enumerator.TransmitState state = Enumerator.TransmitState.TRANSMIT)
        {
            return await _statusRepository.InsertOrUpdateAsync(entity, state);
        }
    }
}
