/*
 * Manages sortie records. A local save goes through the repository, counts an operation for the
 * user and relinks the listed animals. Download stores the server rows, reacts to rejected or
 * committed offers of the current operator, and may trigger Push. Push gathers rows marked
 * TRANSMIT or DELETED through GetData and sends them as XML with PATCH. It then physically deletes
 * the sent deletions and stores the sent updates as COMPLETE. Pull only sends the ids already held
 * and returns the server's reply without saving it.
 */
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Acr.UserDialogs;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using Melreza.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Keeps sale and exit requests (sorties) in the local database and syncs them with the server.
    /// Every save also reports an operation to the user manager and relinks the listed animals to
    /// the sortie through the melreza manager.
    /// </summary>
    public class SortieManager : BaseSyncManager<SortieEntity, Guid>, ISortieManager
    {
        #region Private Member

        private ISortieRepository _sortieRepository;
        /// <summary>
        /// Used after every save to link the animals listed in a sortie to its id, or to unlink
        /// them.
        /// </summary>
        private IMelrezaManager _melrezaManager;

        #endregion

        #region Constructors

        /// <summary>
        /// The same repository is handed to the base sync manager and kept here for direct queries.
        /// </summary>
        public SortieManager(ISortieRepository sortieRepository, IMelrezaManager melrezaRepo)
            : base(sortieRepository)
        {
            _sortieRepository = sortieRepository;
            _melrezaManager = melrezaRepo;
        }
        #endregion

        #region Public Method

        public override async Task<IEnumerable<SortieEntity>> GetAll(bool withDeleted = false)
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            var currentOperatorNumber = user.Numero_Operateur;

            // Keeps only sorties where the current operator is seller or buyer, so rows stored
            // locally between other operators are never returned.
            IEnumerable<SortieEntity> sortieList = (await _sortieRepository.GetAllAsync()).Where(sortie => sortie.NumeroOperateurVendeur == currentOperatorNumber || sortie.NumeroOperateurAcheteur == currentOperatorNumber).ToList();
            return  sortieList.ToList();
        }

        // Demande d'achat en cours
        public async Task<IEnumerable<SortieEntity>> GetAllFromOther()
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            var currentOperatorNumber = user.Numero_Operateur;

            IEnumerable<SortieEntity> sortieList = (await _sortieRepository.GetAllAsync()).Where(sortie => sortie.NumeroOperateurAcheteur == currentOperatorNumber && sortie.State == Enumerator.State.PROCESS);
            return sortieList.ToList();
        }

        // Demande de vente en cours
        public async Task<IEnumerable<SortieEntity>> GetAllFromMe()
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            var currentOperatorNumber = user.Numero_Operateur;
            // Seller-side counterpart of GetAllFromOther, filtered on COMMIT rather than PROCESS.
            IEnumerable<SortieEntity> sortieList = (await _sortieRepository.GetAllAsync()).Where(sortie => sortie.NumeroOperateurVendeur == currentOperatorNumber && sortie.State == Enumerator.State.COMMIT);
            return sortieList.ToList();
        }

        /// <summary>
        /// No separate child loading happens here; the result is the same operator-filtered list as
        /// GetAll.
        /// </summary>
        public async Task<IEnumerable<SortieEntity>> GetAllWithChildren()
        {
            return await GetAll();
        }

        public override async Task<bool> InsertOrUpdate(SortieEntity entity, Enumerator.TransmitState transmitState)
        {
            return await InsertOrUpdateAsync(entity, transmitState);
        }
        public override async Task<bool> InsertOrUpdate(SortieEntity entity)
        {
            // Saves with TRANSMIT so GetData picks the row up for the next Push; the overloads
            // taking a state let sync code store server rows as COMPLETE instead.
            return await InsertOrUpdateAsync(entity, Enumerator.TransmitState.TRANSMIT);
        }

        public override async Task<bool> InsertOrUpdateAll(IEnumerable<SortieEntity> entity, Enumerator.TransmitState transmitState)
        {
            return await InsertOrUpdateAsync(entity, transmitState);
        }

        public override async Task<bool> InsertOrUpdateAll(IEnumerable<SortieEntity> entity)
        {
            return await InsertOrUpdateAsync(entity, Enumerator.TransmitState.TRANSMIT);
        }

        #endregion

        #region SQLite Method

        /// <summary>
        /// Saves the row, then counts one user operation, then relinks the animals named in
        /// MelrezaList to this sortie's id. Because &amp;= on bool does not short-circuit, the
        /// operation is counted even when the save fails. The relink is awaited, but its result is
        /// left out of the returned flag.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(SortieEntity sortie, Enumerator.TransmitState state = Enumerator.TransmitState.TRANSMIT)
        {
            bool success = await _sortieRepository.InsertOrUpdateAsync(sortie, state);
            success &= await AppContainer.Container.Resolve<IUserManager>().AddOperation();
            await _melrezaManager.UpdateSortie(sortie.MelrezaList, sortie.Id);
            return success;
        }

        /// <summary>
        /// Runs the same three steps per row, with the relink before the operation count. An empty
        /// list returns true, and a failing row does not stop the rest; it only makes the final
        /// result false.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(IEnumerable<SortieEntity> sortieList, Enumerator.TransmitState state = Enumerator.TransmitState.TRANSMIT)
        {
            bool success = true;
            foreach (var sortie in sortieList)
            {
                success &= await _sortieRepository.InsertOrUpdateAsync(sortie, state);
                await _melrezaManager.UpdateSortie(sortie.MelrezaList, sortie.Id);
                success &= await AppContainer.Container.Resolve<IUserManager>().AddOperation();
            }
            return success;
        }

        #endregion


        #region Synchronization


        /// <summary>
        /// Download DATA from API
        /// </summary>
        /// <returns>Success of the synchronization</returns>
        public async Task<bool> Download()
        {
            try
            {
                // Fetches all sorties on the route named after SortieEntity and parses the XML
                // reply from its ResponseEntity root.
                string xmlSortieResult = await ApiClient.Connect(typeof(SortieEntity).Name);
                ResponseEntity<SortieEntity> responseEntitySortie = XmlParser<ResponseEntity<SortieEntity>>.XmlToObject(xmlSortieResult, "ResponseEntity");
                // Server rows are saved as COMPLETE before the loop below looks at them. Rows that
                // the loop then changes are saved a second time.
                var check = await InsertOrUpdateAsync(responseEntitySortie.ObjectList,Enumerator.TransmitState.COMPLETE);
                int nombrePourMoi = 0;
                string myNumeroOperateur = (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Numero_Operateur;
                bool needPushSignal = false;

                // Progress for the loading screen: Total is the number of server rows and Percent
                // rises by one per row, so it counts rows rather than a percentage.
                AppContainer.Container.Resolve<LoadingInfo>().Percent = 0;
                AppContainer.Container.Resolve<LoadingInfo>().Process = AppResources.MenuSortie.ToLower();
                AppContainer.Container.Resolve<LoadingInfo>().Total = responseEntitySortie.ObjectList.Count;

                foreach (SortieEntity sortie in responseEntitySortie.ObjectList)
                {
                    AppContainer.Container.Resolve<LoadingInfo>().Percent += 1;
                    // A buyer rejected one of this operator's offers. The row is saved as DELETED
                    // so GetData lists its id for the next Push, and the animals are then unlinked
                    // with Guid.Empty. The unlink must follow the save, because the save itself
                    // relinks the animals to the sortie's id.
                    if (sortie.State == Enumerator.State.REJECT && sortie.NumeroOperateurVendeur == myNumeroOperateur)
                    {
                        // This counts animals by splitting MelrezaList on commas. For example,
                        // "a,b,c" gives 3.
                        var messageBox = "l'acheteur: " + sortie.NumeroOperateurAcheteur + " a refusé votre offre de vente de " + (sortie.MelrezaList.Split(',')).Count() + " melreza(s)";
                        await InsertOrUpdateAsync(sortie, Enumerator.TransmitState.DELETED);
                        await _melrezaManager.UpdateSortie(sortie.MelrezaList, Guid.Empty);
                        needPushSignal = true;
                    }

                    // A buyer accepted the offer. The row becomes COMPLETE but is saved with
                    // TRANSMIT, so the new state is uploaded by the Push below.
                    if (sortie.State == Enumerator.State.COMMIT && sortie.NumeroOperateurVendeur == myNumeroOperateur)
                    {
                        var messageBox = "Félicitations pour la vente de " + (sortie.MelrezaList.Split(','))
                            .Count() + " melreza(s)" + " à " + sortie.NumeroOperateurAcheteur;
                        sortie.State = Enumerator.State.COMPLETE;
                        await InsertOrUpdateAsync(sortie);
                        needPushSignal = true;
                    }
                    // Counts rows still in PROCESS whose seller is another operator; the toast
                    // below reports this count.
                    if (sortie.State == Enumerator.State.PROCESS && sortie.NumeroOperateurVendeur != myNumeroOperateur)
                    {
                        nombrePourMoi += 1;
                    }
                }
                // A single Push after the loop sends every deletion and completion made above. Its
                // result is not part of Download's result.
                if (needPushSignal)
                {
                    await Push();
                }
                if (nombrePourMoi > 0)
                {
                    var toastConfig = new ToastConfig("Vous avez reçu " + nombrePourMoi + " nouvelle(s) intention(s) de vente")
                    { Duration = new TimeSpan(0, 0, 3) };
                    UserDialogs.Instance.Toast(toastConfig);
                }
                // True only if the server reported success and the initial COMPLETE save of every
                // row succeeded, operation counts included; the per-row saves inside the loop do
                // not affect it.
                return responseEntitySortie.Success && check;
            }
            catch (Exception wex)
            {
                // Synchronization errors are rethrown wrapped with this manager's type name, and
                // any other exception becomes false.
                if (wex is SynchronizationException) throw new SynchronizationException(GetType().Name, wex);
                else
                    return false;
            }
        }

        /// <summary>
        /// Push DATA to API
        /// </summary>
        /// <returns>Success of the synchronization</returns>
        public async Task<bool> Push()
        {
            try
            {
                bool success = true;
                // GetData decides what is sent: TRANSMIT rows to update and the ids of DELETED
                // rows to remove.
                BaseSyncInput<SortieEntity, Guid> dataToSyncInput = await GetData();
                string xmlContents = dataToSyncInput.ToXML();

                BaseSyncOuput syncResult = await ApiClient.Connect<BaseSyncOuput>(typeof(SortieEntity).Name, null, Enumerator.Method.PATCH, xmlContents);

                // A null reply counts as failure and leaves local rows unchanged, so they are sent
                // again on the next Push.
                if (syncResult == null)
                    return false;
                success &= syncResult.Success;
                if (syncResult.Success)
                {
                    // Only after the server accepts the batch are the deleted rows removed from
                    // SQLite and the uploaded rows stored as COMPLETE, which keeps them out of
                    // later pushes.
                    success &= await Doom(dataToSyncInput.ToDelete);

                    IEnumerable<SortieEntity> listToUpdate;
                    // Select is lazy, so the TransmitState assignment runs only when
                    // InsertOrUpdateAsync enumerates the list. That save also passes COMPLETE,
                    // counts an operation and relinks animals for each row.
                    listToUpdate = dataToSyncInput.ToUpdate.Select(ent =>
                    {
                        ent.TransmitState = Enumerator.TransmitState.COMPLETE;
                        return ent;
                    });
                    success &= await InsertOrUpdateAsync(listToUpdate, Enumerator.TransmitState.COMPLETE);
                }
                return success;
            }
            catch (Exception)
            {
                // Any failure, including one from Doom or the saves, is reported as false rather
                // than thrown.
                return false;
            }
        }



        public async Task<int> ExecuteAsync(string query, object[] param)
        {
            // Runs raw SQL with positional parameters directly on the sortie repository, with no
            // operation count or animal relinking.
            return await _sortieRepository.ExecuteAsync(query, param);
        }

        public async Task<BaseSyncOneWayOutput<SortieEntity, string>> Pull()
        {
            try
            {
                BaseSyncInput<SortieEntity, Guid> baseSyncInput = new BaseSyncInput<SortieEntity, Guid>();
                // Sends the ids the user already holds, and the reply is typed as a one-way sync
                // output. The route used is SortieEntity's name.
                baseSyncInput.ExistingIds = new List<Guid>((await GetAll()).Select(lot => lot.Id));
                string xmlContents = baseSyncInput.ToXML();
                return await ApiClient.Connect<BaseSyncOneWayOutput<SortieEntity, string>>(typeof(SortieEntity).Name, null, Enumerator.Method.PATCH, xmlContents);
            }
            catch (Exception ex)
            {
                // Errors come back as an output object carrying the exception message instead of
                // being thrown.
                return new BaseSyncOneWayOutput<SortieEntity, string>()
                {
                    Message = ex.Message,
                    Success = false
                };

            }
        }


        /// <summary>
        /// Get LocalDATA to push on API
        /// </summary>
        /// <returns>Data to push on API</returns>
        public async Task<BaseSyncInput<SortieEntity, Guid>> GetData()
        {
            var _toBeUploaded = new List<SortieEntity>();
            List<Guid> _toBeDeleted = new List<Guid>();

            // Reads every stored row, deleted ones included, because rows marked DELETED must
            // still be found to send their ids.
            IEnumerable<SortieEntity> list = (await _sortieRepository.GetAllAsync(true));
            // Uploads come from GetAll, so only TRANSMIT rows where the current operator is seller
            // or buyer are sent; a TRANSMIT row between two other operators stays local.
            _toBeUploaded.AddRange((await GetAll()).Where(result => result.TransmitState == Enumerator.TransmitState.TRANSMIT));
            _toBeDeleted.AddRange(list.Where(result => result.TransmitState == Enumerator.TransmitState.DELETED).Select(result => result.Id));

            return new BaseSyncInput<SortieEntity, Guid>()
            {
                ToUpdate = _toBeUploaded,
                ToDelete = _toBeDeleted
            };

        }

        public async Task<bool> Doom(List<Guid> sortieList)
        {
            int check = 0;
            foreach (Guid sortie in sortieList)
            {
                // Removes each row physically with a parameterized statement on the SortieEntity
                // table.
                await _sortieRepository.ExecuteAsync(string.Format("DELETE FROM {0} WHERE Id=?", "SortieEntity"), new object[] { sortie });
                check++;
            }
            // check counts the statements issued, not the rows affected, so the result is true
            // whenever the loop finishes. An empty list also gives true, and a failing statement
            // throws instead of returning false.
            if (check == sortieList.Count) { return true; }
            else { return false; }
        }
        #endregion
    }
}
