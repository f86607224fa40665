/*
 * Keeps a local store of deals, with their buyer, seller, animals and deal-to-animal link rows, in
 * step with a central "IntentionVente" API, and derives per-user lists and app icon badges from
 * that store. Download fetches all deals and discards past ones through Doom. It then resolves
 * parties through the favori manager, fetches missing animals through the melreza manager, saves
 * everything as SYNCHRONIZED and refreshes badges. Push goes the other way: it sends MANUAL deals
 * one at a time and DELETED ids in one batch. GetAllWithChildren and GetOne refill Buyer, Seller,
 * AnimalList and DealMelrezaList from local storage on every read, and the remote methods report
 * exceptions and return false or null instead of throwing.
 */
namespace Melreza.Core.BU
{
    using Acr.UserDialogs;
    using SyneRex.CoreShared.Api;
    using SyneRex.CoreShared.Common.Enum;
    using SyneRex.CoreShared.Config;
    using SyneRex.CoreShared.DependencyInjection;
    using SyneRex.CoreShared.Logger;
    using SyneRex.CoreShared.Managers;
    using SyneRex.CoreShared.Models;
    using Autofac;
    using Melreza.Core.BU.Interface;
    using Melreza.Core.DAL.Repositories.Interface;
    using Melreza.Core.Localisation;
    using Melreza.Core.Models;
    using Melreza.Core.Models.Deal;
    using Melreza.Core.Service.Interface;
    using Melreza.Core.ViewModels;
    using Microsoft.AppCenter.Analytics;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// Sync manager for DealEntity keyed by Guid; the base class supplies Repository, GetAll and
    /// the Delete(Guid) overload used by the private batch delete further down.
    /// </summary>
    public class DealManager : BaseSyncManager<DealEntity, System.Guid>, IDealManager
    {
        /// <summary>
        /// Link rows between a deal (DealId) and an animal (Mrk_nbr), read and written here through
        /// raw SQL strings and per-row saves.
        /// </summary>
        private readonly IDealMelrezaRepository _dealMelrezaRepository;

        /// <summary>
        /// Resolves buyer and seller party records by operator number, locally (GetOne) or remotely
        /// (DownloadOne, SearchForOne).
        /// </summary>
        private readonly IFavoriManager _favoriManager;

        /// <summary>
        /// Loads, downloads and stores the animal entities that link rows point to through Mrk_nbr.
        /// </summary>
        private readonly IMelrezaManager _melrezaManager;

        private IMessageSanitraceRepository _messageSanitraceRepository;

        public DealManager(IDealRepository dealRepository, IDealMelrezaRepository dealMelrezaRepository, IFavoriManager favoriManager, IMelrezaManager melrezaManager, IMessageSanitraceRepository messageSanitraceRepository)
            : base(dealRepository)
        {
            this._dealMelrezaRepository = dealMelrezaRepository;
            this._favoriManager = favoriManager;
            this._melrezaManager = melrezaManager;
            this._messageSanitraceRepository = messageSanitraceRepository;
        }

        /// <summary>
        /// Runs a statement built from the deal's link rows through QueryAsync and removes the deal
        /// row only when that call returns no rows; a non-empty result returns false and leaves the
        /// deal in place. The IN list is built from DealMelrezaList, so the deal must have been
        /// loaded through GetAllWithChildren or GetOne for its links to be included.
        /// </summary>
        public override async Task<bool> Delete(DealEntity deal)
        {
            string query = "DELETE FROM DealMelrezaEntity WHERE DealId IN (";
            // Each DealId is wrapped in single quotes, so a deal with two links yields IN
            // ('id','id').
            query += string.Join(",", deal.DealMelrezaList.Select(b => string.Format("'{0}'", b.DealId)));
            query += ")";
            var childrenNotDeleted = await this._dealMelrezaRepository.QueryAsync(query);

            // Any row coming back is treated as children still present, so the parent is kept.
            if (childrenNotDeleted.Any())
            {
                return false;
            }
            await this.Repository.DeleteAsync(deal);
            return true;
        }

        /// <summary>
        /// Doom all local deal in with date past
        /// </summary>
        public async Task<bool> Doom()
        {
            // Any exception while loading or deleting is reported and turns into false, which
            // makes Download stop before it saves new data.
            try
            {
                var success = true;
                // Compares against local DateTime.Now, so a deal dated today at midnight already
                // counts as past for the rest of the day.
                var itemsToDeleteLocally = (await GetAllWithChildren()).Where(d => d.Date < DateTime.Now);
                foreach (var dealToDiscard in itemsToDeleteLocally)
                {
                    // The &= keeps the loop going after a failure, so every past deal is
                    // attempted; one false makes the whole result false.
                    success &= await this.Delete(dealToDiscard);
                }

                return success;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// Synchronize data from central to local
        /// </summary>
        /// <returns>is operation a success</returns>
        public async Task<bool> Download()
        {
            try
            {
                // GET on the deal resource against CommonApiUrl; a null response throws on the
                // next line and ends up in the catch as false.
                var responseEntity = await ApiClient.ConnectJSON<StandardJsonResponse<List<DealEntity>>>("IntentionVente", null, Enumerator.Method.GET, null, null, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);
                // The steps run in sequence, each only if all earlier ones succeeded. Doom clears
                // past deals first, and parties and animals are resolved before the save because
                // InsertOrUpdateAsync also stores Buyer, Seller and AnimalList alongside each
                // deal.
                if (responseEntity.Success)
                {
                    responseEntity.Success &= await this.Doom();
                }

                if (responseEntity.Success)
                {
                    responseEntity.Success &= await this.PickUpDealFavoritePeople(responseEntity.Data);
                }

                if (responseEntity.Success)
                {
                    responseEntity.Success &= await this.DownloadRightFullMelreza(responseEntity.Data);
                }

                if (responseEntity.Success)
                {
                    // Saved as SYNCHRONIZED so GetData does not pick these deals up again for
                    // Push.
                    responseEntity.Success &= await this.InsertOrUpdateAsync(responseEntity.Data, Enumerator.TransmitState.SYNCHRONIZED);
                }

                // Runs whether or not the steps above succeeded; its task is not awaited, so
                // Download can return before the badges are set.
                this.UpdateBadge();

                return responseEntity.Success;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// DefineDealType
        /// </summary>
        public bool DefineDealType(DealEntity deal, string me)
        {
            // Purchase is tested before sale, so a deal where me is both buyer and seller becomes
            // FOR_ME_PURCHASE; a deal where me is neither falls through to FOR_ME_TRANSPORT.
            if (this.IsPurchaseForMeRule(deal, me))
            {
                deal.DealType = Enumerator.DealType.FOR_ME_PURCHASE;
            }
            else if (this.IsSaleForMeRule(deal, me))
            {
                deal.DealType = Enumerator.DealType.FOR_ME_SALE;
            }
            else
            {
                deal.DealType = Enumerator.DealType.FOR_ME_TRANSPORT;
            }

            // DealType is combined as flags, so a buyer who is also the transporter of a
            // TRANSPORT_DEMAND deal ends with FOR_ME_PURCHASE | FOR_ME_TRANSPORT.
            if (this.IsTransportForMeRule(deal, me))
            {
                deal.DealType |= Enumerator.DealType.FOR_ME_TRANSPORT;
            }

            return !deal.DealType.HasFlag(Enumerator.DealType.TRANSPORT) || deal.DealType != Enumerator.DealType.NONE;
        }

        /// <summary>
        /// Uses the given user's operator number, or else the current user's; with neither
        /// available the lookup throws here, since this overload has no catch.
        /// </summary>
        public async Task<bool> DefineDealType(List<DealEntity> objectList, UserEntity user = null)
        {
            bool result = true;

            var me = user?.Numero_Operateur ?? (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Numero_Operateur;

            foreach (var deal in objectList)
            {
                // Every deal is typed even after a false, and any false makes the overall result
                // false.
                result &= this.DefineDealType(deal, me);
            }

            return result;
        }

        /// <summary>
        /// Fills AnimalList from the server only when it is empty, one DownloadOne per link row's
        /// Mrk_nbr. A deal passes when AnimalList ends non-empty, so a deal with no link rows and
        /// no animals makes the whole batch fail.
        /// </summary>
        private async Task<bool> DownloadRightFullMelreza(List<DealEntity> objectList)
        {
            var result = true;
            foreach (var deal in objectList)
            {
                if (!deal.AnimalList.Any())
                {
                    foreach (var animal in deal.DealMelrezaList)
                    {
                        // Whatever DownloadOne returns is added as is, so the Any() test below
                        // checks the count, not the content.
                        deal.AnimalList.Add(await this._melrezaManager.DownloadOne(animal.Mrk_nbr));
                    }
                }

                result &= deal.AnimalList.Any();
            }

            return result;
        }

        /// <summary>
        /// Looks each party up locally first and downloads it only when the local lookup gives
        /// null. It then copies the party's NumeroOperateur into BuyerId and SellerId, which the
        /// ForMe rules and the badge counts compare against.
        /// </summary>
        private async Task<bool> PickUpDealFavoritePeople(List<DealEntity> objectList)
        {
            var result = true;
            foreach (var item in objectList)
            {
                if (item.Buyer == null)
                {
                    item.Buyer = await this._favoriManager.GetOne(item.Party_buyer) ?? await this._favoriManager.DownloadOne(item.Party_buyer);
                }
                item.BuyerId = item.Buyer.NumeroOperateur;

                if (item.Seller == null)
                {
                    item.Seller = await this._favoriManager.GetOne(item.Party_seller) ?? await this._favoriManager.DownloadOne(item.Party_seller);
                }
                item.SellerId = item.Seller.NumeroOperateur;

                result &= item.Seller != null && item.Buyer != null;
            }

            return result;
        }

        /// <summary>
        /// GetAll(false) is followed, per deal, by two party lookups, two link-row queries and one
        /// animal lookup per link, so the cost grows with deals times animals. Buyer and Seller
        /// stay null for parties that are not stored locally.
        /// </summary>
        public async Task<IEnumerable<DealEntity>> GetAllWithChildren()
        {
            var allDeal = await this.GetAll(false);
            foreach (var deal in allDeal)
            {
                deal.Buyer = await this._favoriManager.GetOne(deal.Party_buyer);
                deal.Seller = await this._favoriManager.GetOne(deal.Party_seller);
                deal.AnimalList = (await this.GetAnimal(deal.Id)).ToList();
                deal.DealMelrezaList = (await this.GetDealMelreza(deal.Id)).ToList();
            }

            return allDeal;
        }

        private async Task<IEnumerable<DealMelrezaEntity>> GetDealMelreza(Guid id)
        {
            // Table and column names come from nameof, so they follow the class and property
            // names; the Guid is inserted as a quoted literal.
            var query = $"SELECT * FROM {nameof(DealMelrezaEntity)} WHERE {nameof(DealMelrezaEntity.DealId)} = '{id}'";
            return await this._dealMelrezaRepository.QueryAsync(query);
        }

        private async Task<IEnumerable<MelrezaEntity>> GetAnimal(Guid id)
        {
            var toReturn = new List<MelrezaEntity>();
            // Only the Mrk_nbr column is selected, so the returned link objects carry just that
            // field, which is all the loop needs.
            var query = $"SELECT {nameof(DealMelrezaEntity.Mrk_nbr)} FROM {nameof(DealMelrezaEntity)} WHERE {nameof(DealMelrezaEntity.DealId)} = '{id}'";
            var dealMelrezaEntities = await this._dealMelrezaRepository.QueryAsync(query);
            foreach (var dealMelrezaEntity in dealMelrezaEntities)
            {
                // The local GetOne result is added as is, in query order, so a mark with no local
                // animal adds whatever that call returns.
                toReturn.Add(await this._melrezaManager.GetOne(dealMelrezaEntity.Mrk_nbr));
            }

            return toReturn;
        }

        /// <summary>
        /// Get all local data about deals waiting approval.
        /// </summary>
        public async Task<BaseSyncInput<DealEntity, Guid>> GetData()
        {
            // Uploads are MANUAL deals with their children loaded, because Push serialises each
            // deal whole; deletions keep only ids, matching ToDelete's List<Guid>.
            List<DealEntity> _toBeUploaded = new List<DealEntity>();
            List<Guid> _toBeDeleted = new List<Guid>();

            _toBeUploaded.AddRange((await this.GetAllWithChildren()).Where(result => result.TransmitState == Enumerator.TransmitState.MANUAL));
            // Read directly through Repository.GetAllAsync(true) rather than GetAllWithChildren,
            // since only Id and TransmitState are used.
            _toBeDeleted.AddRange((await this.Repository.GetAllAsync(true)).Where(result => result.TransmitState == Enumerator.TransmitState.DELETED).Select(result => result.Id));

            return new BaseSyncInput<DealEntity, Guid>
            {
                ToUpdate = _toBeUploaded,
                ToDelete = _toBeDeleted
            };
        }

        /// <summary>
        /// Routes the base-class Get to GetOne so those callers also receive filled parties,
        /// animals and link rows.
        /// </summary>
        public override Task<DealEntity> Get(Guid id)
        {
            return this.GetOne(id);
        }

        /// <summary>
        /// Returns null when no row exists; otherwise fills the same four properties as
        /// GetAllWithChildren does for each deal.
        /// </summary>
        public async Task<DealEntity> GetOne(Guid id)
        {
            var deal = await this.Repository.GetByIdAsync(id);
            if (deal == null)
                return null;
            deal.Buyer = await this._favoriManager.GetOne(deal.Party_buyer);
            deal.Seller = await this._favoriManager.GetOne(deal.Party_seller);
            deal.AnimalList = (await this.GetAnimal(deal.Id)).ToList();
            deal.DealMelrezaList = (await this.GetDealMelreza(deal.Id)).ToList();

            return deal;
        }

        /// <summary>
        /// Passes the caller's state through; the single-argument overloads below default to
        /// MANUAL, which queues the deal for the next Push.
        /// </summary>
        public override Task<bool> InsertOrUpdateAll(IEnumerable<DealEntity> entity, Enumerator.TransmitState transmitState)
        {
            return this.InsertOrUpdateAsync(entity, transmitState);
        }

        public override Task<bool> InsertOrUpdateAll(IEnumerable<DealEntity> entity)
        {
            return this.InsertOrUpdateAsync(entity, Enumerator.TransmitState.MANUAL);
        }

        public async Task<bool> InsertOrUpdateAsync(IEnumerable<DealEntity> entityList, Enumerator.TransmitState state = Enumerator.TransmitState.MANUAL)
        {
            var result = true;
            foreach (var item in entityList)
            {
                result &= await this.InsertOrUpdateAsync(item, state);
            }

            return result;
        }

        public override Task<bool> InsertOrUpdate(DealEntity entity, Enumerator.TransmitState transmitState)
        {
            return this.InsertOrUpdateAsync(entity, transmitState);
        }

        public override Task<bool> InsertOrUpdate(DealEntity entity)
        {
            return this.InsertOrUpdateAsync(entity, Enumerator.TransmitState.MANUAL);
        }

        /// <summary>
        /// Saves the parties, then each link row with the given state together with its matching
        /// animal, then the deal row last; every save runs even after a false, and any false makes
        /// the result false.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(DealEntity entity, Enumerator.TransmitState state = Enumerator.TransmitState.MANUAL)
        {
            var result = true;

            if (entity.Buyer != null)
                result &= await this._favoriManager.InsertOrUpdate(entity.Buyer);

            if (entity.Seller != null)
                result &= await this._favoriManager.InsertOrUpdate(entity.Seller);

            var me = (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Numero_Operateur;

            // Example: a deal with three link rows gives three link saves, three animal saves, up
            // to two party saves and one deal save.
            foreach (var animal in entity.DealMelrezaList)
            {
                result &= await this._dealMelrezaRepository.InsertOrUpdateAsync(animal, state);
                // The animal is matched on Id == Mrk_nbr; with no match FirstOrDefault passes null
                // to the melreza manager.
                result &= await this._melrezaManager.InsertOrUpdate(entity.AnimalList.FirstOrDefault(a => a.Id == animal.Mrk_nbr));
            }

            result &= await this.Repository.InsertOrUpdateAsync(entity, state);

            return result;
        }

        /// <summary>
        /// Send data declared locally
        /// </summary>
        public override async Task<bool> Push(string apiUrl = null, string filter = null, object[] parameters = null, Dictionary<string, object> remoteParameters = null)
        {
            try
            {
                bool success = true;
                var dealData = await this.GetData();

                //If we are not in a LoadingPage we have to display the loading info
                if (AppContainer.Container.Resolve<LoadingInfo>().IsLoading == false)
                {
                    // Percent is reset and the caption is built from two lower-cased localised
                    // labels joined by "/".
                    AppContainer.Container.Resolve<LoadingInfo>().Total = 0;
                    AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
                    AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.LabelAchat.ToLower() + "/" + AppResources.LabelVente.ToLower();
                    AppContainer.Container.Resolve<LoadingInfo>().Total = dealData.ToUpdate.Count;
                }

                // This early return comes after the loading info has been set up.
                if (dealData.ToUpdate.Count() == 0 && dealData.ToDelete.Count() == 0)
                    return true;

                // Each deal goes in its own POST with a single ToUpdate entry and an empty
                // ToDelete, so one failed deal does not undo deals already confirmed and saved.
                foreach (var movement in dealData.ToUpdate)
                {
                    var s = JsonConvert.SerializeObject(new BaseSyncInput<DealEntity, Guid>
                    {
                        ToUpdate = new List<DealEntity>() { movement },
                        ToDelete = new List<Guid>()
                    });

                    var response = await ApiClient.ConnectJSON<StandardJsonResponse<List<DealEntity>>>("IntentionVente", null, Enumerator.Method.POST, s, null, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);

                    // A null response stops the loop and returns false; deals not yet sent stay
                    // MANUAL and go out again on the next Push.
                    if (response == null)
                    {
                        return false;
                    }

                    success &= response.Success;
                    // The first item of the response data sets the deal's new DealState: an
                    // Operation_id gives CONFIRMED and a 4-second toast at the bottom showing it,
                    // and DEALER_UNKNOWN or TRANSPORTER_UNKNOWN give their alerts. Anything else
                    // gives ERROR, an alert and an analytics event naming the author; empty Data
                    // throws and lands in the catch.
                    if (response.Success)
                    {
                        if (response.Data.FirstOrDefault().Operation_id != null)
                        {
                            movement.DealState = Enumerator.DealState.CONFIRMED;
                            var toastConfig = new ToastConfig(AppResources.AlertNotificationEnvoyeOk + " \n" + AppResources.LabelNumeroOperation + ": " + response.Data.FirstOrDefault().Operation_id)
                            {
                                Position = ToastPosition.Bottom,
                                Duration = TimeSpan.FromSeconds(4)
                            };
                            UserDialogs.Instance.Toast(toastConfig);
                        }
                        else if (response.Data.FirstOrDefault().DealState == Enumerator.DealState.DEALER_UNKNOWN)
                        {
                            movement.DealState = Enumerator.DealState.DEALER_UNKNOWN;
                            await UserDialogs.Instance.AlertAsync(AppResources.AlertNoOneToNotice);
                        }
                        else if (response.Data.FirstOrDefault().DealState == Enumerator.DealState.TRANSPORTER_UNKNOWN)
                        {
                            movement.DealState = Enumerator.DealState.TRANSPORTER_UNKNOWN;
                            await UserDialogs.Instance.AlertAsync(AppResources.AlertTransporterIsNotOnMobile);
                        }
                        else
                        {
                            movement.DealState = Enumerator.DealState.ERROR;
                            await UserDialogs.Instance.AlertAsync("👎 " + AppResources.GenericError);
                            Analytics.TrackEvent("DealManagerPushEvent", new Dictionary<string, string>
                            {
                                { "STATUS", $"Error with {movement.Id} from {response.Data.FirstOrDefault().AuthorId}" },
                                { "USER", response.Data.FirstOrDefault().AuthorId }
                            });
                        }

                        // Whatever the new state, the deal is stored as SYNCHRONIZED so GetData no
                        // longer selects it. Only the deal row is rewritten here, not its links or
                        // animals; an unsuccessful response skips this and leaves the deal MANUAL.
                        success &= await this.Repository.InsertOrUpdateAsync(movement, Enumerator.TransmitState.SYNCHRONIZED);
                    }

                    if (AppContainer.Container.Resolve<LoadingInfo>().IsLoading == false)
                    {
                        AppContainer.Container.Resolve<LoadingInfo>().Percent = dealData.ToUpdate.Count;
                    }
                }

                // The deals deleted here go out in one input, and are cleared locally once sent.
                if (dealData.ToDelete.Count() > 0)
                {
                    // All deleted ids go in one body with an empty ToUpdate.
                    var s = JsonConvert.SerializeObject(new BaseSyncInput<DealEntity, Guid>
                    {
                        ToUpdate = new List<DealEntity>(),
                        ToDelete = dealData.ToDelete
                    });

                    var response = await ApiClient.ConnectJSON<StandardJsonResponse<List<DealEntity>>>("IntentionVente", null, Enumerator.Method.POST, s, null, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);

                    // Short-circuit evaluation deletes locally only after a successful response;
                    // otherwise the rows stay DELETED and are sent again on the next Push.
                    success &= response != null && response.Success && await this.Delete(dealData.ToDelete);
                }

                return success;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// For each id, reads its link rows, deletes them by their own Id, then removes the deal
        /// through the inherited Delete(Guid); it runs every id even after a failure.
        /// </summary>
        private async Task<bool> Delete(List<Guid> toDeletes)
        {
            bool result = true;
            foreach (var toDelete in toDeletes)
            {
                var dealBovins = await this.GetDealMelreza(toDelete);
                result &= await this._dealMelrezaRepository.DeleteAll(dealBovins.Select(b => b.Id));
                result &= await this.Delete(toDelete);
            }

            return result;
        }

        public async Task<List<DealEntity>> GetAllSaleForMe()
        {
            // The ?. lets a missing current user give a null me, which then matches deals whose
            // SellerId is null.
            var me = (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser"))?.Numero_Operateur;
            return (await this.GetAllWithChildren()).Where(d => this.IsSaleForMeRule(d, me)).ToList();
        }

        private bool IsSaleForMeRule(DealEntity d, string me)
        {
            return this.IsItForMeRule(d.SellerId, d, me);
        }
        private bool IsPurchaseForMeRule(DealEntity d, string me)
        {
            return this.IsItForMeRule(d.BuyerId, d, me);
        }
        private bool IsTransportForMeRule(DealEntity d, string me)
        {
            // Both conditions are needed: being the transporter is not enough unless the deal is
            // in TRANSPORT_DEMAND.
            return d.TransporterId == me && d.DealState == Enumerator.DealState.TRANSPORT_DEMAND;
        }

        /// <summary>
        /// Plain string equality, case-sensitive; the deal argument is not read.
        /// </summary>
        private bool IsItForMeRule(string property, DealEntity d, string me)
        {
            return property == me;
        }

        public async Task<List<DealEntity>> GetAllPurchaseForMe()
        {
            var me = (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser"))?.Numero_Operateur;
            // Filters on Party_buyer rather than on BuyerId, which IsPurchaseForMeRule uses.
            return (await this.GetAllWithChildren()).Where(d => d.Party_buyer == me).ToList();
        }

        /// <summary>
        /// Same pipeline as Download but for one deal: it skips Doom and types the deal for the
        /// current user before saving it as SYNCHRONIZED; the response data is still a list.
        /// </summary>
        public async Task<bool> Download(Guid id)
        {
            try
            {
                var responseEntity = await ApiClient.ConnectJSON<StandardJsonResponse<List<DealEntity>>>($"IntentionVente/{id}", null, Enumerator.Method.GET, null, null, AppContainer.Container.Resolve<IVelvalinConfiguration>().CommonApiUrl);

                if (responseEntity.Success)
                {
                    responseEntity.Success &= await this.PickUpDealFavoritePeople(responseEntity.Data);
                }

                if (responseEntity.Success)
                {
                    responseEntity.Success &= await this.DownloadRightFullMelreza(responseEntity.Data);
                }

                if (responseEntity.Success)
                {
                    responseEntity.Success &= await this.DefineDealType(responseEntity.Data);
                }

                if (responseEntity.Success)
                {
                    responseEntity.Success &= await this.InsertOrUpdateAsync(responseEntity.Data, Enumerator.TransmitState.SYNCHRONIZED);
                }

                this.UpdateBadge();

                return responseEntity.Success;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// Counts the three badge kinds for the current user and writes them to the icon badges; it
        /// returns true once the badges are set, while a missing current user throws here.
        /// </summary>
        private async Task<bool> UpdateBadge(List<DealEntity> dealList)
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");

            this.ProcessDealForBadge(dealList, user.Numero_Operateur, out int saleBadge, out int purchaseBadge, out int demandeTransportBadge);

            var badgerService = AppContainer.Container.Resolve<IBadgerService>();
            badgerService.Set(Enumerator.IconBadgeIndex.ParcoursVenteIndex, saleBadge);
            badgerService.Set(Enumerator.IconBadgeIndex.ParcoursAchatIndex, purchaseBadge);
            badgerService.Set(Enumerator.IconBadgeIndex.TransportIndex, demandeTransportBadge);
            return true;
        }

        private async Task<bool> UpdateBadge()
        {
            // Loads rows without children, since counting only reads DealState, AuthorId,
            // SellerId, BuyerId and TransporterId.
            var allDeal = await this.GetAll(false);
            return await this.UpdateBadge(allDeal.ToList());
        }

        /// <summary>
        /// Counts only CONFIRMED deals, and the else-if chain adds each deal to at most one badge:
        /// sale, then purchase, then transport. Example: a confirmed deal by someone else where me
        /// is seller and transporter counts only as a sale; if me is its author, the first two
        /// tests fail and it counts as transport.
        /// </summary>
        private void ProcessDealForBadge(IEnumerable<DealEntity> allDeal, string me, out int saleBadge, out int purchaseBadge, out int demandeTransportBadge)
        {
            saleBadge = 0;
            purchaseBadge = 0;
            demandeTransportBadge = 0;
            foreach (var item in allDeal)
            {
                if (item.DealState == Enumerator.DealState.CONFIRMED && item.AuthorId != me && item.SellerId == me)
                {
                    saleBadge++;
                }
                else if (item.DealState == Enumerator.DealState.CONFIRMED && item.AuthorId != me && item.BuyerId == me)
                {
                    purchaseBadge++;
                }
                else if (item.DealState == Enumerator.DealState.CONFIRMED && item.TransporterId == me)
                {
                    demandeTransportBadge++;
                }
            }
        }

        public async Task<bool> AmITheAuthor(string authorId)
        {
            // No ?. here, so a missing current user throws instead of returning false.
            return (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Numero_Operateur == authorId;
        }

        public async Task<List<DealEntity>> GetAllTransportRequest()
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            var me = user.Numero_Operateur;
            // Returns every deal with me as transporter, whatever its state; the archived variant
            // below applies the same filter.
            return (await this.GetAllWithChildren()).Where(d => d.TransporterId == me).ToList();
        }

        public async Task<List<DealEntity>> GetAllSaleArchived()
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            var me = user.Numero_Operateur;
            // No state or date filter; past deals are absent only because Doom removes them during
            // Download.
            return (await this.GetAllWithChildren()).Where(d => d.SellerId == me).ToList();
        }

        public async Task<List<DealEntity>> GetAllPurchaseArchived()
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            var me = user.Numero_Operateur;
            return (await this.GetAllWithChildren()).Where(d => d.BuyerId == me).ToList();
        }

        public async Task<List<DealEntity>> GetAllTransportRequestArchived()
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            var me = user.Numero_Operateur;

            var data = await this.GetAllWithChildren();
            return data.Where(d => d.TransporterId == me).ToList();
        }

        /// <summary>
        /// Builds a token from local time truncated to the minute. The time is formatted with "s"
        /// so seconds are always 00, UTF-8 encoded, hashed with SHA-256 and written as hex, so the
        /// token changes once a minute. It is posted with Connect, not ConnectJSON, to
        /// "DealEntity/Reset" without a base URL override.
        /// </summary>
        public async Task<bool> ResetCentralDB()
        {
            try
            {
                var totp = DateTime.Now;
                var temp = new DateTime(totp.Year, totp.Month, totp.Day, totp.Hour, totp.Minute, 0);
                var sha = SHA256.Create();
                var crypt = sha.ComputeHash(Encoding.UTF8.GetBytes(temp.ToString("s")));
                var s = this.GetStringFromHash(crypt);

                var response = await ApiClient.Connect<ResponseEntity<string>>("DealEntity/Reset", null, Enumerator.Method.POST, s);
                return response.Success;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// "X2" writes each byte as two upper-case hex digits, zero-padded, so byte 10 becomes "0A"
        /// and a 32-byte SHA-256 hash becomes 64 characters.
        /// </summary>
        private string GetStringFromHash(byte[] hash)
        {
            var result = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                result.Append(hash[i].ToString("X2"));
            }
            return result.ToString();
        }

        public async Task<DealEntity> LoadFromQr(string text)
        {
            try
            {
                // Splits on both '|' and ';' and reads the second field as the deal id; for
                // example "A|<guid>;B" gives split[1] = "<guid>".
                var split = text.Split(new char[] { '|', ';' });

                var id = Guid.Parse(split[1]);

                var deal = await this.GetOne(id);

                // A deal missing locally is fetched with Download(id) and read again only when
                // that download succeeded; otherwise null is returned.
                if (deal == null && await this.Download(id))
                {
                    deal = await this.GetOne(id);
                }

                return deal;
            }
            catch (FormatException)
            {
                return null;
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                return null;
            }
        }

        public async Task<List<ISearchableOperation>> SearchByIntegerId(int result)
        {
            // The enum value is written by its name in the path, giving
            // /SearchBy/<option>/<value>; the date and mark variants below differ only in option
            // and value.
            var searchQuery = $"/SearchBy/{Enumerator.SearchOption.ID}/{result}";
            return await this.Search(searchQuery);
        }

        public async Task<List<ISearchableOperation>> SearchByDate(string text)
        {
            var searchQuery = $"/SearchBy/{Enumerator.SearchOption.DATE}/{text}";
            return await this.Search(searchQuery);
        }

        public async Task<List<ISearchableOperation>> SearchByMelreza(string text)
        {
            var searchQuery = $"/SearchBy/{Enumerator.SearchOption.MARK}/{text}";
            return await this.Search(searchQuery);
        }

        /// <summary>
        /// Queries the server's "DealEntity" resource and fills each result's Seller and Buyer
        /// through SearchForOne. Results are not stored locally, and a null response gives an empty
        /// list.
        /// </summary>
        private async Task<List<ISearchableOperation>> Search(string query)
        {
            var response = await ApiClient.Connect<ResponseEntity<DealEntity>>(nameof(DealEntity), query, Enumerator.Method.GET);
            if (response != null)
            {
                foreach (var item in response.ObjectList)
                {
                    item.Seller = await this._favoriManager.SearchForOne(item.SellerId);
                    item.Buyer = await this._favoriManager.SearchForOne(item.BuyerId);
                }
                // The cast is checked at run time and requires DealEntity to implement
                // ISearchableOperation.
                return response.ObjectList.Cast<ISearchableOperation>().ToList();
            }

            return new List<ISearchableOperation>();
        }
    }
}
