/*
 * Runs the yes/no checks on animal notifications, mostly births, that callers combine into a
 * verdict. Most checks read only the first animal of a notification and look up the mother through
 * the injected manager, or read lists from the base-class troupeau manager or the animal
 * notification manager resolved from the container. Some checks return true early when the device
 * is offline and skip their lookups. Nearly every check catches any exception, posts it to the
 * exception handler resolved from the container and returns false, so a missing list entry or an
 * absent mother counts as a failed check.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Service.Validation.Interface;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.Service.Validation
{
    public class AnimalNotificationValidatorService : NotificationValidatorService, IAnimalNotificationValidatorService
    {
        /// <summary>
        /// Mother lookups go through this manager, which IsMotherOldEnough also asks to refresh the
        /// mother's last birth.
        /// </summary>
        private IMelrezaManager _melrezaManager;
        public AnimalNotificationValidatorService(IFavoriManager favoriManager, ITroupeauManager troupeauManager, IMelrezaManager melrezaManager) : base(favoriManager, troupeauManager)
        {
            _melrezaManager = melrezaManager;
        }

        /// <summary>
        /// Needs at least two notifications; with fewer, the index throws and the check returns
        /// false. When both are twins it passes at once. Otherwise the first animals of the first
        /// two entries must carry different REF_NBR values; later entries are ignored.
        /// </summary>
        public async Task<bool> IsMultipleBirthREF_NBRValid(List<AnimalNotification> listNotification)
        {
            try
            {
                if (listNotification[0].TypeNaissance == Enumerator.TypeNaissance.Jumeaux && listNotification[1].TypeNaissance == Enumerator.TypeNaissance.Jumeaux)
                    return true;
                return listNotification[0].AnimalList[0].REF_NBR != listNotification[1].AnimalList[0].REF_NBR;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// ANDs the MLT_BTH_FLG of the first animal of each notification, so a single unset flag
        /// fails the check. An empty list passes because the loop never runs.
        /// </summary>
        public async Task<bool> IsMultipleBirthValid(List<AnimalNotification> listNotification)
        {
            try
            {
                bool isMltBthFlg = true;
                foreach (var item in listNotification)
                {
                    isMltBthFlg &= item.AnimalList[0].MLT_BTH_FLG;
                }
                return isMltBthFlg;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// The first and last of the birth timestamps may be at most one full day apart, time of
        /// day included. For example, births at 23:00 and at 22:00 the next day are 23 hours apart
        /// and pass, while 23:00 and 23:30 the next day fail.
        /// </summary>
        public async Task<bool> IsMultipleBirthDateValid(List<AnimalNotification> listNotification)
        {
            try
            {
                DateTime minDate = listNotification[0].AnimalList[0].BTH_DTE;
                DateTime maxDate = minDate;
                foreach (var item in listNotification)
                {
                    if (item.AnimalList[0].BTH_DTE < minDate)
                        minDate = item.AnimalList[0].BTH_DTE;
                    if (item.AnimalList[0].BTH_DTE > maxDate)
                        maxDate = item.AnimalList[0].BTH_DTE;
                }
                return (maxDate - minDate).TotalDays <= 1;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Runs every entry through IsLastBirthForMotherFarEnough one after another and keeps going
        /// after a failure. An empty list passes.
        /// </summary>
        public async Task<bool> IsMultipleBirthNotForSameMother(List<AnimalNotification> listNotification)
        {
            try
            {
                bool isNotForSameMother = true;
                foreach (var item in listNotification)
                {
                    isNotForSameMother &= await IsLastBirthForMotherFarEnough(item);
                }
                return isNotForSameMother;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Passes only if the boucle list for the first facility's SNUN_CDE holds a value equal to
        /// the first animal's REF_NBR; an empty list fails at once.
        /// </summary>
        public async Task<bool> IsBirthREF_NBRInStock(AnimalNotification notification)
        {
            try
            {
                var boucleList = await _troupeauManager.GetBoucle(notification.FacilityList[0].SNUN_CDE);
                if (!boucleList.Any())
                    return false;
                var boucle = boucleList.FirstOrDefault(b => b == notification.AnimalList[0].REF_NBR);
                return (boucle != null);
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Offline this passes without checking. Online it fails if any stored animal notification
        /// already has the first animal's REF_NBR.
        /// </summary>
        public async Task<bool> IsBirthNotAlreadyPresent(AnimalNotification notification)
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                    return true;
                var animalNotificationList = await AppContainer.Container.Resolve<IAnimalNotificationManager>().GetAll(false);
                var existingNotification = animalNotificationList.FirstOrDefault(b => b.REF_NBR == notification.AnimalList[0].REF_NBR);
                return (existingNotification == null);
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsBTH_DTEValid(AnimalNotification notification)
        {
            try
            {
                // Only the date part counts, so any birth time today is accepted. The same date is
                // passed as both arguments to the inherited date check.
                DateTime bthDate = notification.AnimalList[0].BTH_DTE.Date;
                if (bthDate <= DateTime.Now.Date)
                {
                    return await AreOCR_DTEAndRCV_DTEValid(bthDate, bthDate);
                }
                return false;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsDTH_DTEValid(AnimalNotification notification)
        {
            try
            {
                DateTime dthDate = notification.AnimalList[0].DTH_DTE.Date;
                DateTime bthDate = notification.AnimalList[0].BTH_DTE.Date;
                // The death date must lie between the same calendar day one year ago and today.
                if (dthDate > DateTime.Now.Date || (dthDate < DateTime.Now.AddYears(-1).Date))
                    return false;
                // Twins must die on their birth date. A stillbirth may die from its birth date up
                // to 8 days later: born on day D, death on D+8 passes and on D+9 fails. Any other
                // birth type fails.
                if (notification.TypeNaissance == Enumerator.TypeNaissance.Jumeaux)
                {
                    return dthDate == bthDate;
                }
                else if (notification.TypeNaissance == Enumerator.TypeNaissance.MortNe)
                {
                    return dthDate >= bthDate && dthDate <= bthDate.AddDays(8).Date;
                }
                return false;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsGeneticMotherValid(AnimalNotification notification)
        {
            try
            {
                // With no genetic mother, ANCP_CDE must be "NRM". With one, ANCP_CDE must be "INV"
                // and the genetic mother must differ from ANML_REF_NBR_MHR.
                if (string.IsNullOrWhiteSpace(notification.AnimalList[0].ANML_REF_NBR_MHR_GTC))
                    return notification.AnimalList[0].ANCP_CDE == "NRM";
                else
                    return (notification.AnimalList[0].ANCP_CDE == "INV" && notification.AnimalList[0].ANML_REF_NBR_MHR_GTC != notification.AnimalList[0].ANML_REF_NBR_MHR);
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsRecentlyBuyMotherValid(AnimalNotification notification)
        {
            try
            {
                // Only a null mother reference fails here; an empty string still goes on to the
                // lookup in IsMotherValid.
                if (notification.AnimalList[0].ANML_REF_NBR_MHR == null)
                    return false;
                return await IsMotherValid(notification);
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsMotherValid(AnimalNotification notification)
        {
            try
            {
                // The mother is valid when the manager returns an animal for the first animal's
                // mother reference.
                var mother = await _melrezaManager.Get(notification.AnimalList[0].ANML_REF_NBR_MHR);
                return (mother != null ? true : false);
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsAvortonAgeValid(AnimalNotification notification)
        {
            try
            {
                // Every animal, not only the first, must have an AgeAvorton; an empty list passes.
                foreach (var animal in notification.AnimalList)
                {
                    if (animal.AgeAvorton == null)
                        return false;
                }
                return true;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsMotherOldEnough(AnimalNotification notification)
        {
            try
            {
                // Offline the age cannot be confirmed, so the check passes.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    return true;
                }
                var mother = await _melrezaManager.Get(notification.AnimalList[0].ANML_REF_NBR_MHR);
                // When the download reports an update, the mother is read again so the age test
                // uses the stored record.
                bool hasBeenUpdated = await _melrezaManager.DownloadLastBirthGiven(mother);
                if (hasBeenUpdated)
                {
                    mother = await _melrezaManager.Get(notification.AnimalList[0].ANML_REF_NBR_MHR);
                }
                // The mother must be born at least 450 days before today: born 451 days ago
                // passes, 449 days ago fails.
                return (mother != null && mother.DateNaissance.Date <= DateTime.Now.AddDays(-450).Date);
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Twins need the mother's last calving at least 180 days back, other births 270 days. For
        /// example, a calving 200 days ago fails for a single birth and passes for twins. A null
        /// mother throws inside the try and fails the check.
        /// </summary>
        public async Task<bool> IsLastBirthForMotherFarEnough(AnimalNotification notification)
        {
            try
            {
                var mother = await _melrezaManager.Get(notification.AnimalList[0].ANML_REF_NBR_MHR);
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Online, the last birth date comes from the server as an XML ResponseEntity
                    // whose Message holds the date. An unsuccessful response skips the date test,
                    // so the check passes.
                    var xml = await SyneRex.CoreShared.Api.ApiClient.Connect("AnimalMotherGetLastNaissanceOperationFromCerise/" + mother.Id, null, Enumerator.Method.GET, null, "application/xml", null, null);
                    var result = Xml.XmlParser<SyneRex.CoreShared.Models.ResponseEntity<string>>.XmlToObject(xml, "ResponseEntity");
                    if (result.Success)
                    {
                        var lastBirthDate = DateTime.Parse(result.Message);
                        // A minimum date from the server means it has no birth on record, so the
                        // mother's stored last calving date is used instead.
                        if (lastBirthDate == DateTime.MinValue.Date)
                        {
                            lastBirthDate = mother.DerniereDateDeVelage.Date;
                        }
                        var minVelageDate = DateTime.Now.Date.AddDays(-270);
                        if (notification.TypeNaissance == Enumerator.TypeNaissance.Jumeaux)
                        {
                            minVelageDate = DateTime.Now.Date.AddDays(-180);
                        }
                        if (lastBirthDate > minVelageDate)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // Offline, only the mother's stored last calving date is compared against the
                    // same 180 or 270 day limits.
                    if (notification.TypeNaissance == Enumerator.TypeNaissance.Jumeaux)
                    {
                        if (mother.DerniereDateDeVelage.Date > DateTime.Now.Date.AddDays(-180))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (mother.DerniereDateDeVelage.Date > DateTime.Now.Date.AddDays(-270))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsMotherStatusValid(AnimalNotification notification)
        {
            try
            {
                // Fails when the mother is not found or IsBlocked reports her as blocked.
                var mother = await _melrezaManager.Get(notification.AnimalList[0].ANML_REF_NBR_MHR);
                return (mother != null && !mother.IsBlocked());
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// Has no try block, so a notification with an empty AnimalList throws to the caller. Only
        /// the first animal's REF_NBR is checked.
        /// </summary>
        public bool IsThereOneBoucleSelelected(AnimalNotification notification)
        {
            bool result = !string.IsNullOrWhiteSpace(notification.AnimalList[0].REF_NBR);
            return result;
        }

        /// <summary>
        /// Looks at other stored notifications dated up to now, not the one being checked, and
        /// reports true if any animal in them shares a mother reference with any animal here and
        /// that notification is not in Error status. A hit is written to the audit log. Exceptions
        /// from the lookup reach the caller, because the only try surrounds the audit insert.
        /// </summary>
        public async Task<bool> HasMotherBeenDeclaredRecently(AnimalNotification notification)
        {
            // remove future notifs from list
            IEnumerable<AnimalNotification> animalNotificationList = (await AppContainer.Container.Resolve<IAnimalNotificationManager>().GetAll(false)).Where(n => n.OCR_DTE <= DateTime.Now && notification.Id != n.Id);
            if (animalNotificationList == null || !animalNotificationList.Any())
                return false;
            // find notif with same mother
            var existing = animalNotificationList.FirstOrDefault(n => n.AnimalList.Any(a => notification.AnimalList.Any(b => b.ANML_REF_NBR_MHR == a.ANML_REF_NBR_MHR) && n.NotificationStatus != Enumerator.NotificationStatus.Error));
            var isExisting = existing != null;
            if (isExisting)
            {
                // A failed audit insert is swallowed so that logging never changes the check's
                // result.
                try
                {
                    await AppContainer.Container.Resolve<IAuditManager>().Insert(new AuditEntity
                    {
                        ClassName = "AnimalNotificationValidatorService",
                        MethodName = "HasMotherBeenDeclaredRecently",
                        EventDate = DateTime.Now,
                        Parameters = notification.Id.ToString(),
                        Exception = false.ToString(),
                        CustomData = ($"existing notification : {existing.Id.ToString()}"),
                        UserId = notification.OperateurNumber
                    });
                }
                catch (Exception) { }
            }
            return isExisting;
        }
    }
}
