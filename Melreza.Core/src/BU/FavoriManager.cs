/*
 * Keeps the current operator's favourites in a local store and synchronises them with a server
 * API. Reads filter the repository by the logged-in user's operator number, then fill each
 * favourite's herd, establishment and vehicle lists from their managers. Writes stamp that
 * operator number on the favourite and save its child lists through the same managers. Local edits
 * are tagged ToBeUploaded or ToBeDeleted, GetData gathers them, and Push posts them as XML; when
 * the server reports success, Push removes the deleted rows for good and retags the uploads as
 * Synchronized. Download and the search methods pull favourites from the server, and exceptions
 * are reported to an event handler service and turned into false, null or an empty list.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Common.Extension;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using Melreza.Core.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    public class FavoriManager : BaseSyncManager<FavoriEntity, Guid>, IFavoriManager
    {
        IUserManager _userManager;
        readonly IEtablissementManager _etablissementManager;
        private readonly ITroupeauManager _troupeauManager;
        private readonly IVehiculeManager _vehiculeManager;

        public FavoriManager(IFavoriRepository favoriRepository, IUserManager userManager,
            IEtablissementManager etablissementManager, ITroupeauManager troupeauRepository,
            IVehiculeManager vehiculeManager) :
            base(favoriRepository)
        {
            _userManager = userManager;
            _etablissementManager = etablissementManager;
            _troupeauManager = troupeauRepository;
            _vehiculeManager = vehiculeManager;
        }

        /// <summary>
        /// Deletion is only a state change: the row stays in the store tagged ToBeDeleted, so
        /// GetData can send its Id to the server on the next Push.
        /// </summary>
        public override async Task<bool> Delete(FavoriEntity favori)
        {
            var success = await Repository.InsertOrUpdateAsync(favori, Enumerator.TransmitState.ToBeDeleted);
            return success;
        }

        /// <summary>
        /// Removes rows from the store with one SQL DELETE per Id, without going through the
        /// transmit state. Push calls it only after the server has accepted the deletions.
        /// </summary>
        public async Task<bool> Doom(List<Guid> EntityList)
        {
            int i = 0;

            foreach (Guid item in EntityList)
            {
                await Repository.ExecuteAsync(
                    $"DELETE FROM {nameof(FavoriEntity)} WHERE Id=?", new object[] { item }
                    );
                i++;
            }
            return i == EntityList.Count;
        }

        public async Task<IEnumerable<FavoriEntity>> GetAll()
        {
            return await GetAll(false);
        }
        /// <summary>
        /// Filters the whole repository in memory to rows whose User_Numero_Operateur equals the
        /// logged-in operator's number and whose IsUserFavorite is set. Inactive rows are dropped
        /// unless showNonActive is true.
        /// </summary>
        public override async Task<IEnumerable<FavoriEntity>> GetAll(bool showNonActive)
        {
            IEnumerable<FavoriEntity> list;
            var operatorNumber = (await _userManager.GetUser()).Numero_Operateur;
            list = (await Repository.GetAllAsync()).Where(fav => fav.User_Numero_Operateur == operatorNumber && fav.IsUserFavorite);
            if (!showNonActive)
            {
                list = (from f in list where f.IsActive == true select f);
            }

            // Materialising the query means callers such as GetAllWithChildren fill and return the
            // same objects. It also stops the LINQ filter from running again on each enumeration.
            return list.ToList();
        }

        public async Task<IEnumerable<FavoriEntity>> GetAllWithChildren()
        {
            return await GetAllWithChildren(false);
        }
        public async Task<IEnumerable<FavoriEntity>> GetAllWithChildren(bool showNonActive)
        {
            // Children are loaded one favourite at a time, each through three manager calls. The
            // favourites are changed in place, and that same list is returned.
            IEnumerable<FavoriEntity> list = await GetAll(showNonActive);
            foreach (FavoriEntity fav in list)
            {
                await GetChildren(fav);
            }
            return list;
        }

        public override async Task<FavoriEntity> Get(Guid id)
        {
            FavoriEntity favoriEntity;
            favoriEntity = await GetOne(id);
            return favoriEntity;
        }
        /// <summary>
        /// Unlike GetOne(string), this lookup by Id also loads the herd, establishment and vehicle
        /// lists.
        /// </summary>
        public async Task<FavoriEntity> GetOne(Guid id)
        {
            FavoriEntity favori = await Repository.GetByIdAsync(id);
            await GetChildren(favori);
            return favori;
        }

        public async Task<FavoriEntity> GetOne(string numero_Operateur)
        {
            var userEntity = await _userManager.GetUser();
            var current = userEntity.Numero_Operateur;

            // Matches on both the favourite's own NumeroOperateur and the logged-in operator, so
            // favourites saved under another operator are not found. Children are not loaded here.
            return await Repository.GetAsync(num => num.NumeroOperateur == numero_Operateur
                && num.User_Numero_Operateur == current);
        }

        public override async Task<bool> InsertOrUpdateAll(IEnumerable<FavoriEntity> entity)
        {
            return await InsertOrUpdateAsync(entity);
        }

        public override async Task<bool> InsertOrUpdateAll(IEnumerable<FavoriEntity> entity, Enumerator.TransmitState transmitState)
        {
            return await InsertOrUpdateAsync(entity, transmitState);
        }

        public async Task<bool> InsertOrUpdateAsync(IEnumerable<FavoriEntity> favoriList,
            Enumerator.TransmitState state = Enumerator.TransmitState.ToBeUploaded)
        {
            var sucess = true;
            foreach (FavoriEntity favori in favoriList)
            {
                // The non-short-circuit & makes every favourite in the list be saved even after
                // one has failed. For example, with three favourites where the second fails, all
                // three are attempted and the result is false.
                sucess = sucess & await InsertOrUpdateAsync(favori, state);
            }
            return sucess;
        }

        public override async Task<bool> InsertOrUpdate(FavoriEntity entity, Enumerator.TransmitState transmitState)
        {
            return await InsertOrUpdateAsync(entity, transmitState);
        }

        public override async Task<bool> InsertOrUpdate(FavoriEntity entity)
        {
            return await InsertOrUpdateAsync(entity, Enumerator.TransmitState.ToBeUploaded);
        }

        public async Task<bool> InsertOrUpdateAsync(FavoriEntity favori,
            Enumerator.TransmitState state = Enumerator.TransmitState.ToBeUploaded)
        {
            // Overwrites any operator number on the entity, including one from a server download,
            // so the saved row is visible to GetAll for the current user.
            favori.User_Numero_Operateur = (await _userManager.GetUser()).Numero_Operateur;
            var success = await Repository.InsertOrUpdateAsync(favori, state);
            // The establishment save result does not count toward the returned value. The herd,
            // vehicle and AddOperation results are combined with the repository result using the
            // same non-short-circuit &.
            await _etablissementManager.InsertOrUpdateAll(favori.EtablissementList);
            success = success & await _troupeauManager.InsertOrUpdate(favori.TroupeauList);
            success = success & await _vehiculeManager.InsertOrUpdateAll(favori.VehiculesList);
            success = success & await _userManager.AddOperation();
            return success;
        }

        public async Task<bool> Download()
        {
            try
            {
                // Fetches the favourites resource as XML and parses it with "ResponseEntity" as
                // the root element.
                var xml = await ApiClient.Connect(nameof(FavoriEntity), null, Enumerator.Method.GET, null);
                var response = XmlParser<ResponseEntity<FavoriEntity>>.XmlToObject(xml, "ResponseEntity");
                var success = response.Success;
                // Saving as Synchronized keeps downloaded favourites out of GetData's upload list
                // until they are edited locally.
                success = success & await InsertOrUpdateAsync(response.ObjectList, Enumerator.TransmitState.Synchronized);
                return success;
            }
            catch (Exception ex)
            {
                await
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }
        public async Task<FavoriEntity> DownloadOne(string numeroOperateur)
        {
            // ORs every UserType value into a single combined flag. The values
            // EnumExtension.GetUniqueFlags yields from it are then tried in turn, with the same
            // type in both type slots of the URL. The first non-empty response wins, and null
            // means no type matched.
            var allUserTypes = Enum.GetValues(typeof(Enumerator.UserType)).Cast<Enumerator.UserType>().Aggregate((all, flag) => all | flag);
            foreach (Enumerator.UserType item in EnumExtension.GetUniqueFlags(allUserTypes).ToList())
            {
                var result = await ApiClient.Connect<ResponseEntity<FavoriEntity>>(
                    "SearchParOperateur/", numeroOperateur + "/" + item + "/" + item, Enumerator.Method.GET);
                if (result != null && result.ObjectList.Any())
                {
                    return result.ObjectList.First();
                }
            }
            return null;
        }

        public async Task<bool> Push()
        {
            try
            {
                var success = true;
                // Pending changes are gathered before the POST. The same ToUpdate and ToDelete
                // lists are used afterwards to update local state.
                var data = await GetData();

                // The progress counters are only reset and set when no other load is already
                // running. This avoids overwriting an outer process's Total and Percent. The flag
                // is reused at the end to decide whether Percent is updated.
                var appIsNotAlreadyLoading = !AppContainer.Container.Resolve<LoadingInfo>().IsLoading;
                if (appIsNotAlreadyLoading)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Total = 0;
                    AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
                    AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.MenuFavori.ToLower();
                    AppContainer.Container.Resolve<LoadingInfo>().Total = data.ToUpdate.Count;
                }

                var dataToUpload = data.ToXML();
                var result = await ApiClient.Connect<BaseSyncOuput>(typeof(FavoriEntity).Name, null, Enumerator.Method.POST, dataToUpload);

                // A null reply leaves every local row in its pending state, so the next Push sends
                // the same data again.
                if (result == null)
                {
                    return false;
                }
                success &= result.Success;
                // Local cleanup happens only on server success. The ids are hard-deleted and the
                // uploads retagged as Synchronized, so they are not sent twice. The result of Doom
                // is not added to success.
                if (result.Success)
                {
                    await Doom(data.ToDelete);
                    success = success & await InsertOrUpdateAsync(data.ToUpdate, Enumerator.TransmitState.Synchronized);
                }

                if (appIsNotAlreadyLoading)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Percent = data.ToUpdate.Count;
                }
                return success;
            }
            catch (Exception ex)
            {
                await
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        public async Task<BaseSyncInput<FavoriEntity, Guid>> GetData()
        {
            List<FavoriEntity> _toBeUploaded = new List<FavoriEntity>();
            List<Guid> _toBeDeleted = new List<Guid>();

            // Uploads come from GetAllWithChildren, so only the current operator's active
            // favourites are sent, each with its child lists filled in for the XML.
            _toBeUploaded.AddRange((await GetAllWithChildren()).Where(result => result.TransmitState == Enumerator.TransmitState.ToBeUploaded));

            // Deletions are read through GetAllAsync(true) with no operator filter, and only their
            // Ids are sent.
            _toBeDeleted.AddRange((await Repository.GetAllAsync(true)).Where(result => result.TransmitState == Enumerator.TransmitState.ToBeDeleted).Select(result => result.Id));

            return new BaseSyncInput<FavoriEntity, Guid>
            {
                ToUpdate = _toBeUploaded,
                ToDelete = _toBeDeleted
            };
        }

        /// <summary>
        /// Chooses the server search by the shape of the query. The herd search is tried only when
        /// either user type is FARM, the farmer of the type pickers. Every other query goes to the
        /// operator search or the name search. Any exception is reported to App Center and gives an
        /// empty list.
        /// </summary>
        public async Task<List<FavoriEntity>> Search(string query, Enumerator.UserType userType, Enumerator.UserType userType2)
        {
            try
            {
                ResponseEntity<FavoriEntity> response = new ResponseEntity<FavoriEntity>();
                if (userType == Enumerator.UserType.FARM || userType2 == Enumerator.UserType.FARM)
                {
                    // IsANumeroTroupeau may rewrite query through ref, for example by adding the
                    // "BE" prefix or a trailing %. When it returns false, the query that goes on
                    // to the operator and name checks can already be changed.
                    if (IsANumeroTroupeau(ref query))
                    {
                        response = await ApiClient.Connect<ResponseEntity<FavoriEntity>>("SearchParTroupeau/", query, Enumerator.Method.GET);
                        // The herd-search query is reused for a second request by operator, with
                        // the % wildcard removed. When that second request succeeds, its results
                        // are appended to the herd results.
                        var propres = await ApiClient.Connect<ResponseEntity<FavoriEntity>>("SearchParOperateur/", query.Replace("%", "") + "/" + userType + "/" + userType2, Enumerator.Method.GET);
                        if (propres.Success)
                        {
                            response.ObjectList.AddRange(propres.ObjectList);
                        }
                        return response == null ? new List<FavoriEntity>() : response.ObjectList;
                    }
                }
                // IsANumeroOperateur may add the "BE" prefix before the operator search. A query
                // that fails the check is sent unchanged to the name search.
                if (IsANumeroOperateur(ref query))
                {
                    response = await ApiClient.Connect<ResponseEntity<FavoriEntity>>("SearchParOperateur/", query + "/" + userType + "/" + userType2, Enumerator.Method.GET);
                }
                else
                {
                    response = await ApiClient.Connect<ResponseEntity<FavoriEntity>>("SearchParNom/", query + "/" + userType + "/" + userType2, Enumerator.Method.GET);
                }
                return response == null ? new List<FavoriEntity>() : response.ObjectList;
            }
            catch (Exception ex)
            {
                await
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return new List<FavoriEntity>();
            }
        }

        /// <summary>
        /// The query counts as a herd number only when it has at least 8 characters. An all-numeric
        /// query gets the "BE" prefix and a trailing %, so "12345678" becomes "BE12345678%". A
        /// query with '-' that does not start with two letters gets only the prefix. A query that
        /// starts with two letters and has no '-' gets a trailing % if it contains a digit, and is
        /// rejected if it has none.
        /// </summary>
        private bool IsANumeroTroupeau(ref string query)
        {
            if (query.Length >= 8)
            {
                var isStartWith2Letters = SearchQueryStartWith2Letter(query);
                var containSlash = query.Contains('-');

                if (SyneRex.CoreShared.Common.Tools.IsStringNumeric(query))
                {
                    query = "BE" + query + "%";
                    return true;
                }
                if (containSlash && !isStartWith2Letters)
                {
                    query = "BE" + query;
                    return true;
                }
                if (isStartWith2Letters && !containSlash)
                {
                    if (query.Any(char.IsDigit))
                    {
                        query = query + "%";
                    }
                    else
                    {
                        return false;
                    }
                }
                // Final check: two leading letters, at least 10 characters, and a numeric block in
                // positions 2 to 9. For example, "BE12345678%" has 11 characters and the block
                // "12345678", so it passes.
                return SearchQueryStartWith2Letter(query) && query.Length >= 10 && Tools.IsStringNumeric(query.Substring(2, 8));
            }
            return false;
        }
        private bool SearchQueryStartWith2Letter(string query)
        {
            return char.IsLetter(query[0]) && char.IsLetter(query[1]);
        }

        /// <summary>
        /// An all-numeric query is prefixed with "BE" first. For example, "1234567" becomes
        /// "BE1234567": two letters, a numeric rest and 9 characters, so it counts as an operator
        /// number.
        /// </summary>
        private bool IsANumeroOperateur(ref string query)
        {
            if (Tools.IsStringNumeric(query))
            {
                query = "BE" + query;
            }
            return char.IsLetter(query[0]) && char.IsLetter(query[1]) && Tools.IsStringNumeric(query.Substring(2)) && query.Length >= 8;
        }

        /// <summary>
        /// Asks only the server, with both user types in the URL, and returns the first match. Null
        /// means either no match or an exception.
        /// </summary>
        public async Task<FavoriEntity> SearchForOne(string numeroOperateur, Enumerator.UserType userType, Enumerator.UserType userType2)
        {
            try
            {
                ResponseEntity<FavoriEntity> response = await ApiClient.Connect<ResponseEntity<FavoriEntity>>("SearchParOperateur/", numeroOperateur + "/" + userType + "/" + userType2, Enumerator.Method.GET);
                if (response != null && response.ObjectList.Count > 0)
                {
                    return response.ObjectList[0];
                }
                return null;
            }
            catch (Exception ex)
            {
                await
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }
        }

        public async Task<FavoriEntity> GetByNotificationId(Guid notificationId)
        {
            try
            {
                // Searches every row the repository returns, with no filter on operator or active
                // state. Children are loaded only when a match exists.
                var favori = (await Repository.GetAllAsync()).FirstOrDefault(fav => fav.NotificationId == notificationId);
                if (favori != null)
                {
                    await GetChildren(favori);
                }
                return favori;
            }
            catch (Exception ex)
            {
                await
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);

                return null;
            }
        }

        /// <summary>
        /// Each call replaces all three child lists with fresh results keyed by the favourite's
        /// NumeroOperateur. Any unsaved in-memory changes to those lists are lost.
        /// </summary>
        public async Task GetChildren(FavoriEntity favori)
        {
            favori.TroupeauList = await _troupeauManager.GetFromFavori(favori.NumeroOperateur);
            favori.EtablissementList = await _etablissementManager.GetFromFavori(favori.NumeroOperateur);
            favori.VehiculesList = await _vehiculeManager.GetAllFromUser(favori.NumeroOperateur);
        }

        public async Task<FavoriEntity> SearchForOne(string numeroOperateur)
        {
            try
            {
                // The local copy is preferred, but only among the current operator's active
                // favourites. The server request that follows sends just the operator number with
                // no user types, and its result comes back without locally loaded children.
                var result = (await GetAllWithChildren()).FirstOrDefault(p => p.NumeroOperateur == numeroOperateur);
                if (result != null)
                {
                    return result;
                }
                ResponseEntity<FavoriEntity> response = await ApiClient.Connect<ResponseEntity<FavoriEntity>>("SearchParOperateur/", numeroOperateur, Enumerator.Method.GET);
                if (response != null && response.ObjectList.Count > 0)
                {
                    return response.ObjectList[0];
                }
                return null;
            }
            catch (Exception ex)
            {
                await
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }
        }
    }
}
