/*
 * Keeps a local table of animal records (MelrezaEntity) in step with a remote API, and answers
 * queries against that table. Read methods load the whole table or run raw SQL, filter in memory,
 * and usually attach a status from the status manager to each result. Write methods change the Lot
 * and Sortie columns through parameterised SQL, or replace a whole herd after a download. Other
 * methods call the API for one-off checks, such as herd membership at a date, passport version or
 * artificial insemination. Nearly every remote call reports exceptions to the App Center handler
 * and returns null or false instead of throwing.
 */
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using Plugin.SimpleAudioPlayer;
using Microsoft.AppCenter.Analytics;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.LocalRepository;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Models.SecurityCode;
using Newtonsoft.Json;
using Animal = Melreza.Core.Models.Notification.SubEntity.Animal;
using QRSanitelEntity = Melreza.Core.Models.SecurityCode.QRSanitelEntity;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Builds on the one-way sync base class, which supplies Repository, GetOne-style persistence
    /// and InsertOrUpdate helpers keyed by the animal's string Id.
    /// </summary>
    public class MelrezaManager : BaseSyncOneWayManager<MelrezaEntity, string>, IMelrezaManager
    {
        /// <summary>
        /// Source of per-animal status; GetOne reads it locally, while Download fetches it from the
        /// server.
        /// </summary>
        private IStatusManager _statusManager;
        public MelrezaManager(IMelrezaRepository melrezaRepository, IStatusManager statusManager) : base(melrezaRepository)
        {
            _statusManager = statusManager;
        }

        /// <summary>
        /// Returns the herd's owned, non-ghost animals that have not left (Sortie is Guid.Empty).
        /// Each animal gets its status through a sequential await, so the number of calls grows
        /// with the herd size.
        /// </summary>
        public async Task<List<MelrezaEntity>> GetAllByTroupeau(string numeroTroupeau)
        {
            var allMelreza = (await Repository.GetAllAsync(false))
                .Where(num => num.NumeroDeTroupeau == numeroTroupeau && num.Owned && !num.IsGhost)
                .Where(b => b.Sortie == Guid.Empty).ToList();

            foreach (var melreza in allMelreza)
            {
                melreza.Status = await _statusManager.GetOne(melreza.Id);
            }

            return allMelreza;
        }

        /// <summary>
        /// Filters the full table by provenance without attaching statuses. The result is a lazy
        /// sequence and is filtered again each time it is enumerated.
        /// </summary>
        public async Task<IEnumerable<MelrezaEntity>> GetAllByProvenanceWithLinq(Provenance provenance)
        {
            return (await Repository.GetAllAsync(false))
                .Where(b => b.Provenance == provenance);
        }

        /// <summary>
        /// Returns every animal whose Sortie matches the given exit id, with statuses attached.
        /// Passing Guid.Empty returns every animal that has not left.
        /// </summary>
        public async Task<List<MelrezaEntity>> GetAllFromSortieNumber(Guid numero)
        {
            var allMelreza = await Repository.GetAllAsync(false);
            var toBeReturned = allMelreza
                .Where(b => b.Sortie == numero)
                .ToList();
            foreach (var melreza in toBeReturned)
            {
                melreza.Status = await _statusManager.GetOne(melreza.Id); 
            }

            return toBeReturned;
        }
        /// <summary>
        /// Animals in the given lot that are still present; those with a Sortie set are excluded
        /// even if their Lot still matches.
        /// </summary>
        public async Task<List<MelrezaEntity>> GetAllFromLotNumber(Guid numero)
        {
            var allMelreza = ((await Repository.GetAllAsync(false)).Where(b => b.Lot == numero).Where(b => b.Sortie == Guid.Empty)).ToList();
            foreach (var melreza in allMelreza)
            {
                melreza.Status = await _statusManager.GetOne(melreza.Id);
            }
            return allMelreza;
        }

        /// <summary>
        /// The provenance filter runs in SQL as its integer enum value, for example WHERE
        /// Provenance = 2. The herd filter then runs in memory. No statuses are attached.
        /// </summary>
        public async Task<List<MelrezaEntity>> GetAllByProvenance(Provenance provenance, string numeroTroupeau)
        {
            string filter = $"SELECT * FROM MelrezaEntity WHERE Provenance = {(int)provenance}";
            return (await Repository.QueryAsync(filter)).Where(b => b.NumeroDeTroupeau == numeroTroupeau).ToList();
        }

        /// <summary>
        /// Animals of the herd with no lot (Lot is Guid.Empty) that have not left, each with its
        /// status attached.
        /// </summary>
        public async Task<List<MelrezaEntity>> GetAllWhichAreLotLess(string numTroupeau)
        {
            var allMelreza = ((await Repository.GetAllAsync(false)).Where(l => l.Lot == Guid.Empty && l.NumeroDeTroupeau == numTroupeau).Where(l => l.Sortie == Guid.Empty)).ToList();
            foreach (var melreza in allMelreza)
            {
                melreza.Status = await _statusManager.GetOne(melreza.Id);
            }
            return allMelreza;
        }

        /// <summary>
        /// Deletes only what GetAllByTroupeau returns: owned, non-ghost, still-present animals.
        /// Ghost, unowned or exited rows of the herd stay in place.
        /// </summary>
        public async Task<bool> DeleteByTroupeau(string numeroTroupeau)
        {
            var allMelreza = await GetAllByTroupeau(numeroTroupeau);
            // Starts at true, so an herd with no matching animals reports success. Each loop pass
            // overwrites the value, so only the final DeleteAsync result is returned.
            bool success = true;
            foreach (var melreza in allMelreza)
            {
                success = await Repository.DeleteAsync(melreza);
            }

            return success;
        }

        /// <summary>
        /// Downloads the herd's animals as XML and, on success, replaces the local rows and updates
        /// the herd's animal count. The response is returned whether it succeeded or not.
        /// </summary>
        public async Task<ResponseEntity<MelrezaEntity>> Download(string troupeau)
        {

            try
            {
                var xmlReponse = await ApiClient.Connect("MelrezaEntity/" + troupeau);
                var responseEntityMelreza = XmlParser<ResponseEntity<MelrezaEntity>>.XmlToObject(xmlReponse, "ResponseEntity");
                if ((bool)responseEntityMelreza?.Success)
                {
                    // The current herd rows are deleted before the new list is inserted, so
                    // animals missing from the server list disappear locally.
                    await DeleteByTroupeau(troupeau);

                    await InsertOrUpdateAll(responseEntityMelreza.ObjectList);

                    var troupeauManager = AppContainer.Container.Resolve<ITroupeauManager>();
                    // The stored animal count is set from the size of the downloaded list, for
                    // example 42 entities gives a count of 42.
                    await troupeauManager.SetNombreAnimal(troupeau, responseEntityMelreza.ObjectList.Count);
                }

                return responseEntityMelreza;
            }
            catch (SynchronizationException e)
            {
                // Sync failures are rethrown wrapped with this manager's type name so that callers
                // can tell which manager failed. Every other exception becomes a failed response
                // that carries its message.
                throw new SynchronizationException(GetType().Name, e);
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return new ResponseEntity<MelrezaEntity>()
                {
                    Message = e.Message,
                    Success = false
                };
            }
        }

        /// <summary>
        /// Sets Sortie in memory on entries of objectList whose animal appears in a local
        /// notification animal record. The notification must not be in Error, and the animal must
        /// have no birth notification. Nothing is saved here.
        /// </summary>
        private async Task UpdateSortie(List<MelrezaEntity> objectList)
        {
            // allboucle is a lazy projection, so each Contains call below enumerates objectList
            // again.
            IEnumerable<string> allboucle = objectList.Select(b => b.Id);
            var allAnimal = await AppContainer.Container.Resolve<IAnimalRepository>()
                .GetAllAsync(false);

            var allNotification = await AppContainer.Container.Resolve<IMovementNotificationManager>().GetAll(false);
            // Error notification ids are gathered from both movement and food-chain notifications,
            // so an animal attached to a failed notification of either kind is skipped.
            var allNotificationError = allNotification.Where(s => s.NotificationStatus == NotificationStatus.Error)
                .Select(n => n.Id).ToList();

            var allNotificationFoodChain = await AppContainer.Container.Resolve<IFoodChainNotificationManager>().GetAll(false);
            allNotificationError.AddRange(allNotificationFoodChain.Where(s => s.NotificationStatus == NotificationStatus.Error)
                .Select(n => n.Id));

            var allNaissance = (await AppContainer.Container.Resolve<IAnimalNotificationManager>()
                .GetAll(false)).ToList();
            
            int count = 0;
            foreach (Animal animal in allAnimal)
            {
                // For example, an animal whose REF_NBR is in the list, whose notification is in a
                // non-error status and who has no birth record gets Sortie set to that
                // notification's id.
                if (allboucle.Contains(animal.REF_NBR) && !allNotificationError.Contains(animal.NotificationId) && WasNotBornRecently(allNaissance, animal.REF_NBR))
                {
                    MelrezaEntity melreza = objectList.FirstOrDefault(b => b.Id == animal.REF_NBR);
                    if (melreza != null)
                    {
                        melreza.Sortie = animal.NotificationId;
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false as soon as any birth notification's first animal has this ear tag. Only
        /// AnimalList[0] of each notification is checked.
        /// </summary>
        private bool WasNotBornRecently(List<AnimalNotification> allNaissance, string boucle)
        {
            foreach (AnimalNotification animalNotification in allNaissance)
            {
                if (animalNotification.AnimalList[0].REF_NBR == boucle)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets Lot on each animal through SQL. Returns true only if every animal exists and
        /// exactly one row was updated for it.
        /// </summary>
        public async Task<bool> UpdateLot(List<MelrezaEntity> melrezaList, Guid lotId)
        {
            try
            {
                bool result = true;

                foreach (MelrezaEntity melreza in melrezaList)
                {
                    // GetOne falls back to a download, so an animal that exists only on the server
                    // passes this check, but then the UPDATE affects 0 rows and the result becomes
                    // false.
                    var existMelreza = await GetOne(melreza.Id);
                    if (existMelreza != null)
                    {
                        string sqlUpdateRequest = $"Update {typeof(MelrezaEntity).Name} set {nameof(MelrezaEntity.Lot)}=? where Id=?";
                        int rowAffected = await Repository.ExecuteAsync(sqlUpdateRequest, lotId, melreza.Id);
                        // The AND keeps the loop going after a failure while remembering it. For
                        // example, results of 1, 0 and 1 rows give false.
                        result &= rowAffected == 1;
                    }
                    else
                    {
                        result = false;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Updates Sortie for all given animals in one statement. There is one "?" placeholder per
        /// animal, for example three animals give "in (?,?,?)".
        /// </summary>
        public async Task<bool> UpdateSortie(List<Animal> melrezaList, Guid sortieId)
        {
            string stringList = string.Join(",", melrezaList.Select(s => "?"));
            string sqlUpdateRequest =
                $"Update {typeof(MelrezaEntity).Name} set {nameof(MelrezaEntity.Sortie)}=? where Id in ({stringList})";
            // The argument order must match the placeholders: sortieId fills the SET placeholder
            // first, then the REF_NBR values fill the IN list in order.
            object[] args = new object[] { sortieId }.Concat(melrezaList.Select(s => (object)s.REF_NBR)).ToArray();

            int rowAffected = await Repository.ExecuteAsync(sqlUpdateRequest, args);
            // True when at least one row changed, so a partial match still counts as success.
            return rowAffected > 0;
        }

        /// <summary>
        /// Stamps each entity with sortieId and saves them all. The caller's objects are changed in
        /// place.
        /// </summary>
        public async Task UpdateSortie(List<MelrezaEntity> melrezaList, Guid sortieId)
        {
            // Select is lazy, so the Sortie assignment happens only while InsertOrUpdateAll
            // enumerates the sequence.
            IEnumerable<MelrezaEntity> toBeUpdated = melrezaList.Select(b =>
            {
                b.Sortie = sortieId;
                return b;
            });

            await Repository.InsertOrUpdateAll(toBeUpdated);
        }

        /// <summary>
        /// Takes a comma-separated id list; for example "A,B" gives "in (?,?)" with arguments
        /// [sortieId, "A", "B"]. Failures are reported and swallowed, so the caller receives no
        /// result.
        /// </summary>
        public async Task UpdateSortie(string melrezaList, Guid sortieId)
        {
            try
            {
                string[] melrezaIds = melrezaList.Split(',');
                string melrezaListSql = string.Join(",", melrezaIds.Select(b => "?"));
                string sqlUpdateRequest =
                    $"Update {nameof(MelrezaEntity)} set {nameof(MelrezaEntity.Sortie)}=? where {nameof(MelrezaEntity.Id)} in ({melrezaListSql})";

                await Repository.ExecuteAsync(sqlUpdateRequest, new object[] { sortieId }.Concat(melrezaIds).ToArray());
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
            }
        }

        /// <summary>
        /// Returns true when the server confirms the animal belonged to the herd at that date,
        /// false when it does not, and null when the call throws.
        /// </summary>
        public async Task<bool?> WasMotherPartOfThisHerdAtThisTime(string boucle, string troupeauId, DateTime date)
        {

            try
            {
                // Only the date part is sent, as yyyy-MM-dd, so the time of day has no effect on
                // the query.
                var xmlReponse = await ApiClient.Connect("MelrezaEntity/" + boucle + "/WasItPartOfThisHerdWithDead/" + troupeauId + "/AtThisTime/" + date.Date.ToString("yyyy-MM-dd"));
                var responseEntityMelreza = XmlParser<ResponseEntity<MelrezaEntity>>.XmlToObject(xmlReponse, "ResponseEntity");
                if (responseEntityMelreza?.Success == true)
                {
                    // The last entity in the list is used; an empty list with Success true makes
                    // Last throw, which ends up in the catch and returns null.
                    MelrezaEntity melreza = responseEntityMelreza.ObjectList.Last();

                    melreza.Status = await _statusManager.Download<MelrezaEntity>(melreza.Id);
                    // Status and last calving date are filled before the final save.
                    // DownloadLastBirthGiven also saves the entity on its own.
                    await DownloadLastBirthGiven(melreza);

                    await Repository.InsertOrUpdateAsync(responseEntityMelreza.ObjectList.Last());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }

        /// <summary>
        /// Overrides the base Get so that every lookup goes through GetOne's local-then-remote
        /// fallback.
        /// </summary>
        public async override Task<MelrezaEntity> Get(string id)
        {
            return await GetOne(id);
        }
        /// <summary>
        /// Returns the local row with its status, or else downloads the animal. A downloaded animal
        /// is not stored and gets no status. Any exception gives null.
        /// </summary>
        public async Task<MelrezaEntity> GetOne(string id)
        {
            try
            {
                MelrezaEntity melreza = await Repository.GetByIdAsync(id);
                if (melreza != null)
                {
                    melreza.Status = await _statusManager.GetOne(melreza.Id);
                }
                else
                {
                    melreza = await DownloadOne(id);
                }

                return melreza;
            }
            catch (Exception e)
            {

                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }

        /// <summary>
        /// Fetches the date of the last calving, stores it on the entity and saves the entity.
        /// Returns the save outcome, or false if the server reports failure.
        /// </summary>
        public async Task<bool> DownloadLastBirthGiven(MelrezaEntity melreza)
        {
            try
            {
                var lastBirth = await ApiClient.Connect<ResponseEntity<DateTime>>($"{nameof(MelrezaEntity)}/{nameof(MelrezaEntity.DerniereDateDeVelage)}/", melreza.Id);
                if (lastBirth.Success)
                {
                    // The date arrives as text in Message and is parsed with Convert.ToDateTime,
                    // which uses the current culture's date format.
                    melreza.DerniereDateDeVelage = Convert.ToDateTime(lastBirth.Message);
                    var result = lastBirth.Success;
                    if (result)
                    {
                        result = await InsertOrUpdate(melreza);
                    }

                    return result;
                }

                return false;
            }
            catch (SynchronizationException syncException)
            {
                // Sync exceptions are passed on to the caller, while every other exception is
                // reported and turned into false.
                throw syncException;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<TroupeauEntity> GetTroupeauFromMelrezaId(string numeroBoucle)
        {
            var melreza = await Get(numeroBoucle);
            // Returns null when the animal is neither local nor downloadable, because melreza is
            // then null.
            if (melreza == null)
            {
                return null;
            }
            // The herd is looked up by the animal's NumeroDeTroupeau. The herd manager decides
            // what happens when no herd matches.
            return await AppContainer.Container.Resolve<ITroupeauManager>().GetOne(melreza.NumeroDeTroupeau);
        }

        /// <summary>
        /// Asks the server whether the animal was in the herd at the given date. Returns the last
        /// matching entity, or null if none matched or the call failed. Nothing is stored locally.
        /// </summary>
        public async Task<MelrezaEntity> WasItPartOfThisHerdAtThisTime(string boucle, string troupeauId, DateTime date)
        {
            try
            {
                var xmlReponse = await ApiClient.Connect<ResponseEntity<MelrezaEntity>>("MelrezaEntity/" + boucle + "/WasItPartOfThisHerd/" + troupeauId + "/AtThisTime/" + date.Date.ToString("yyyy-MM-dd"));
                if (xmlReponse.ObjectList.Any())
                {
                    return xmlReponse.ObjectList.Last() ?? null;
                }
                return null;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }

        /// <summary>
        /// Get string data for QR code
        /// </summary>
        public async Task<string> ToQrString(MelrezaEntity melreza)
        {
            // Builds a pipe-delimited text for a QR code from the animal, its status, owner and
            // herd address. Returns null when the animal is null, when no status can be obtained,
            // or when an exception occurs.
            try
            {

                if (melreza != null)
                {
                    // A status is downloaded only when none is attached or its Status text is
                    // blank, and the entity keeps the downloaded status.
                    if (melreza.Status == null || string.IsNullOrWhiteSpace(melreza.Status.Status))
                    {
                        var status = await AppContainer.Container.Resolve<IStatusManager>()
                            .Download<MelrezaEntity>(melreza.Id);
                        if (status == null)
                        {
                            return null;
                        }

                        melreza.Status = status;
                    }

                    var allProprietaireWithThisName = await AppContainer.Container.Resolve<IFavoriManager>()
                        .Search(melreza.NumeroDeTroupeau, UserType.Autre, UserType.Autre);

                    // The owner is the first favourite found under the herd number. An empty
                    // FavoriEntity stands in when there is none, so Nom becomes blank below.
                    var proprietaire = allProprietaireWithThisName.FirstOrDefault();
                    if (proprietaire == null)
                        proprietaire = new FavoriEntity();

                    // The herd address comes from the local herd first, then from the owner's
                    // first herd, and otherwise from an empty herd.
                    var troupeau = await AppContainer.Container.Resolve<ITroupeauManager>().GetOne(melreza.NumeroDeTroupeau);
                    if (troupeau == null && proprietaire != null)
                    {
                        troupeau = proprietaire.TroupeauList.FirstOrDefault() ?? new TroupeauEntity();
                    }
                    else if (troupeau == null)
                    {
                        troupeau = new TroupeauEntity();
                    }

                    string separator = "|";

                    // The text starts and ends with "|" and holds 13 fields. NullToWhite keeps
                    // every field position by writing a single space for missing values. The
                    // generation time uses "hh", a 12-hour hour with no AM/PM marker.
                    string qrString = separator +
                                        melreza.Id + separator +
                                        melreza.DateNaissance.Date.ToString("yyyy-MM-dd") + separator +
                                        NullToWhite(melreza.Robe) + separator +
                                        NullToWhite(melreza.Sexe) + separator +
                                        NullToWhite(melreza.TypeRacial) + separator +
                                        NullToWhite(melreza.NumeroBoucleMere) + separator +
                                        melreza.NumeroVersionPasseport + separator +
                                        NullToWhite(melreza.Status.BVD) + separator +
                                        NullToWhite(melreza.Status.IBR) + separator +
                                        melreza.NumeroDeTroupeau + separator +
                                        DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss") + separator +
                                        NullToWhite(troupeau.Address) + separator +
                                        NullToWhite(proprietaire.Nom) + separator;

                    return qrString;
                }

                return null;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }
        
        /// <summary>
        /// Builds the query string for the official QR code. It resolves the status, owner and herd
        /// the same way as ToQrString, then adds a security code from the server.
        /// </summary>
        public async Task<string> ToQRSanitelString(MelrezaEntity melreza)
        {
            try
            {

                if (melreza != null)
                {
                    if (melreza.Status == null || string.IsNullOrWhiteSpace(melreza.Status.Status))
                    {
                        var status = await AppContainer.Container.Resolve<IStatusManager>()
                            .Download<MelrezaEntity>(melreza.Id);
                        if (status == null)
                        {
                            return null;
                        }

                        melreza.Status = status;
                    }

                    var allProprietaireWithThisName = await AppContainer.Container.Resolve<IFavoriManager>()
                        .Search(melreza.NumeroDeTroupeau, UserType.Autre, UserType.Autre);

                    var proprietaire = allProprietaireWithThisName.FirstOrDefault();
                    if (proprietaire == null)
                        proprietaire = new FavoriEntity();

                    var troupeau = await AppContainer.Container.Resolve<ITroupeauManager>().GetOne(melreza.NumeroDeTroupeau);
                    if (troupeau == null && proprietaire != null)
                    {
                        troupeau = proprietaire.TroupeauList.FirstOrDefault() ?? new TroupeauEntity();
                    }
                    else if (troupeau == null)
                    {
                        troupeau = new TroupeauEntity();
                    }

                    // The security code is fetched through the container-resolved manager, not
                    // through this instance directly.
                    string securityCode = await AppContainer.Container.Resolve<IMelrezaManager>().GetSecurityCode(melreza.Id);

                    // The last 4 characters of the herd number become the suffix. For example,
                    // "BE12345-6789" gives "6789".
                    string troupeauShortened = melreza.NumeroDeTroupeau.Substring(melreza.NumeroDeTroupeau.Length - 4, 4); 

                    // Drops the last 5 characters, so "BE12345-6789" gives "BE12345". A herd
                    // number shorter than 5 characters throws here, and the catch then returns
                    // null.
                    string noSituation = melreza.NumeroDeTroupeau.Substring(0, melreza.NumeroDeTroupeau.Length-5);

                    // The barcode is the Id, four spaces, "3", the passport version, then the herd
                    // prefix with every "BE" removed. For example, "BE12345" contributes "12345".
                    string barecode = $"{melreza.Id}    3{melreza.NumeroVersionPasseport}"+noSituation.Replace("BE","");

                    QRSanitelEntity qrSanitelInstance = new QRSanitelEntity();
                    qrSanitelInstance.SecurityCode = securityCode;
                    qrSanitelInstance.AnimalMarking = melreza.Id;
                    qrSanitelInstance.Barcode = barecode;
                    // Unlike ToQrString, this timestamp uses the 24-hour format "HH" with no
                    // separators.
                    qrSanitelInstance.Generated = DateTime.Now.ToString("yyyyMMddHHmmss");
                    qrSanitelInstance.Gender = melreza.Sexe;
                    qrSanitelInstance.RaceType = melreza.TypeRacial;
                    qrSanitelInstance.Race = "";
                    qrSanitelInstance.Mother = melreza.NumeroBoucleMere;
                    qrSanitelInstance.Birth = melreza.DateNaissance.Date.ToString("yyyyMMdd");
                    qrSanitelInstance.SnunSufix = troupeauShortened;

                    return qrSanitelInstance.ToQueryString();

                }
                return null;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a single space for null or empty input so that positional fields in the QR text
        /// never collapse.
        /// </summary>
        private string NullToWhite(string input)
        {
            if (!string.IsNullOrEmpty(input))
                return input;
            return " ";
        }

        /// <summary>
        /// Clears the lot of each animal by writing Guid.Empty to Lot. Unlike UpdateLot, it does
        /// not check first that the animal exists.
        /// </summary>
        public async Task<bool> DeleteLot(List<MelrezaEntity> melrezaList)
        {
            try
            {
                bool result = true;

                foreach (MelrezaEntity melreza in melrezaList)
                {
                    string sqlUpdateRequest = $"Update {typeof(MelrezaEntity).Name} set {nameof(MelrezaEntity.Lot)}=? where Id=?";
                    int rowAffected = await Repository.ExecuteAsync(sqlUpdateRequest, Guid.Empty, melreza.Id);
                    // Returns true only if every UPDATE changed exactly one row. An empty list
                    // returns true.
                    result &= rowAffected == 1;
                }

                return result;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Resolves each animal in order through GetOne, so entries may come from the server. An
        /// entry is null when neither source has the animal.
        /// </summary>
        public async Task<List<MelrezaEntity>> GetAllFromAnimalList(List<Animal> animalList)
        {
            var melrezaList = new List<MelrezaEntity>();
            foreach (var animal in animalList)
            {
                melrezaList.Add(await GetOne(animal.REF_NBR));
            }

            return melrezaList;
        }

        /// <summary>
        /// Returns the last entity from the server's recent-purchase query for this ear tag, or
        /// null when the list is empty or the call fails.
        /// </summary>
        public async Task<MelrezaEntity> IsMumAnAchatRecent(string numeroBoucle)
        {
            try
            {
                var xmlReponse = await ApiClient.Connect<ResponseEntity<MelrezaEntity>>("MelrezaEntity/" + numeroBoucle + "/AchatRecent");
                if (xmlReponse.ObjectList.Any())
                {
                    return xmlReponse.ObjectList.Last() ?? null;
                }
                return null;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }

        /// <summary>
        /// Combines the server results for a lookup by Id with those for a lookup by Nom. An entity
        /// found by both lookups appears twice. Any failure returns null instead of a partial list.
        /// </summary>
        public async Task<List<MelrezaEntity>> GetAlphaMale(MelrezaEntity melreza)
        {
            try
            {
                List<MelrezaEntity> toBeReturned = new List<MelrezaEntity>();
                var xmlReponse = await ApiClient.Connect<ResponseEntity<MelrezaEntity>>("MelrezaEntity/" + "GetAlphaMale/" + "ById/" + melreza.Id);
                if (xmlReponse.ObjectList.Any())
                {
                    toBeReturned.AddRange(xmlReponse.ObjectList);

                }

                var xmlReponse1 = await ApiClient.Connect<ResponseEntity<MelrezaEntity>>("MelrezaEntity/GetAlphaMale/ByName/" + melreza.Nom);
                if (xmlReponse1.ObjectList.Any())
                {
                    toBeReturned.AddRange(xmlReponse1.ObjectList);
                }

                return toBeReturned;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }

        /// <summary>
        /// Returns the server's insemination matches for the mother at the birth date and logs
        /// their count as an "IA" analytics event. Returns null, not an empty list, when nothing
        /// matches.
        /// </summary>
        public async Task<List<MelrezaEntity>> CheckForIa(string mamanBoucle, DateTime birthdate)
        {
            try
            {
                var data =
                    await ApiClient.Connect<ResponseEntity<MelrezaEntity>>(
                        $"{nameof(MelrezaEntity)}/{mamanBoucle}/CheckForIa/{birthdate.ToString("yyyy-MM-dd")}");
                if (data.ObjectList.Any())
                {
                    Analytics.TrackEvent("IA",new Dictionary<string, string>() {{"DATA",$"{data.ObjectList.Count} found for {birthdate.ToString("yyyy-MM-dd")}"}});
                    return data.ObjectList;
                }
                return null;
            }
            catch (Exception e)
            {
               await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }

        /// <summary>
        /// Sends the animal's current passport version and lets the server confirm it for the herd
        /// and date. Returns false on failure or when the response message is not an integer.
        /// </summary>
        public async Task<bool> CheckPassportVersionAtThisTime(Animal melreza, string troupeauId, DateTime date)
        {

            try
            {
                var responseEntity = await ApiClient.Connect<ResponseEntity<string>>($"{nameof(MelrezaEntity)}/{melreza.REF_NBR}/{melreza.PPT_VRS_NBR}/{nameof(CheckPassportVersionAtThisTime)}/{troupeauId}/AtThisTime/{date.Date:yyyy-MM-dd}");
                if (responseEntity.Success && int.TryParse(responseEntity.Message, out int number))
                {
                    // The string from the server replaces PPT_VRS_NBR, and the parsed number is
                    // discarded. For example, Message "3" sets "3" and returns true, while "abc"
                    // leaves the value unchanged.
                    melreza.PPT_VRS_NBR = responseEntity.Message;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Downloads one animal by ear tag, optionally within a herd, and returns the last entity
        /// received. The result is not stored locally.
        /// </summary>
        public async Task<MelrezaEntity> DownloadOne(string boucle, string troupeau = null)
        {
            try
            {
                // Adding null to a string adds nothing, so without a herd the path ends at the ear
                // tag. With herd "T", the path ends in "/T".
                var xmlReponse = await ApiClient.Connect<ResponseEntity<MelrezaEntity>>($"{nameof(MelrezaEntity)}/GetOne/{boucle}" + (troupeau != null ? $"/{troupeau}" : null));
                if (xmlReponse.ObjectList.Any())
                {
                    return xmlReponse.ObjectList.Last() ?? null;
                }
                return null;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }

        /// <summary>
        /// Always downloads a fresh status and replaces the one on the entity. Returns false when
        /// no status comes back, when BlockingStatus is "B", or when AnimalStatus is "DEAD".
        /// </summary>
        public async Task<bool> IsItTransportable(MelrezaEntity melreza)
        {
            melreza.Status = await _statusManager.Download<MelrezaEntity>(melreza.Id);
            if (melreza.Status== null)
            {
                return false;

            }
            else
            {
                if (melreza.Status.BlockingStatus == "B" || melreza.Status.AnimalStatus == "DEAD")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the status already attached, as IsItTransportable leaves it, and dereferences it
        /// without a null check. Returns an empty string when no known reason applies.
        /// </summary>
        public string WhyIsItNotTransportable(MelrezaEntity melreza)
        {
            // "{0}" in the resource text is replaced with the animal's Id.
            string baseString = AppResources.AlertStatusMelrezaNotTransportable.Replace("{0}", melreza.Id);
            switch (melreza.Status.BlockingStatus)
            {
                // A blocked animal gets the general not-transportable text followed by the blocked
                // reason.
                case "B":
                    return $"{baseString} {AppResources.AlertMelrezaBloqued}";
                // For these blocking codes, only a dead animal produces a message. Otherwise
                // control falls through to the empty string.
                case "N":
                    if (melreza.Status.AnimalStatus == "DEAD")
                    {
                        return AppResources.AlertMelrezaDead.Replace("{0}", melreza.Id).ToString();
                    }
                    break;
                case "FRSLG":
                case "DSLG":
                case "FREE":
                    if (melreza.Status.AnimalStatus == "DEAD")
                    {
                        return AppResources.AlertMelrezaDead.Replace("{0}", melreza.Id).ToString();
                    }
                    break;
            }

            return "";
        }

        /// <summary>
        /// Returns the Ids of non-ghost females whose Id ends with the given text. For example,
        /// "1234" matches every Id ending in 1234. The troupeauNumber argument is not part of the
        /// query.
        /// </summary>
        public async Task<IEnumerable<string>> GetAllMumWithEndingWith(string troupeauNumber, string numeroBoucle)
        {
            // Single quotes are doubled before the value goes into the SQL literal. A null
            // numeroBoucle leaves just '%', which matches every Id.
            var allBovins = (await Repository.QueryAsync($"SELECT * FROM MelrezaEntity WHERE Id like '%{numeroBoucle?.Replace("'", "''")}' and Sexe = 'FEM' and IsGhost = false")).Select(b=>b.Id);
            return allBovins;
        }

        /// <summary>
        /// Same suffix search on Id as above, for non-ghost animals of either sex.
        /// </summary>
        public async Task<IEnumerable<string>> GetAllMelrezaWithEndingWith(string numeroBoucle)
        {
            var allBovins = (await Repository.QueryAsync($"SELECT * FROM MelrezaEntity WHERE Id like '%{numeroBoucle?.Replace("'", "''")}' and IsGhost = false")).Select(b=>b.Id);
            return allBovins;
        }

        /// <summary>
        /// Returns the last record's SecurityCode, or its VersionNumber when SecurityCode is null.
        /// Returns null when the server sends no records or the call fails.
        /// </summary>
        public async Task<string> GetSecurityCode(string id)
        {
            try
            {
                var data = await ApiClient.Connect<ResponseEntity<AnimalExport>>(
                    $"SecurityCode/{id}");
                if (data.ObjectList.Any())
                {
                    return data.ObjectList.Last()?.SecurityCode ?? data.ObjectList.Last()?.VersionNumber;
                }
                return null;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return null;
            }
        }
    }
}
