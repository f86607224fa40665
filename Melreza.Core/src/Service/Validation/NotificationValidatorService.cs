/*
 * Provides the checks run on a Sanitrace notification: consistent dates, a non-empty animal list,
 * whether any listed animal already belongs to a movement or food-chain notification, and whether
 * the taker party fits the notification type. Most checks catch their exceptions, report them
 * through IAppCenterEventHandlerService resolved from AppContainer, and return false. Favorites
 * and herd data come from the injected managers. The repository and the other notification
 * managers are resolved from the container on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Service.Validation.Interface;
using SyneRex.CoreShared.Logger;
using Plugin.Connectivity;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Service.Validation
{
    public class NotificationValidatorService : INotificationValidatorService
    {
        protected IFavoriManager _favoriManager;
        protected ITroupeauManager _troupeauManager;
        public NotificationValidatorService(IFavoriManager favoriManager, ITroupeauManager troupeauManager)
        {
            _favoriManager = favoriManager;
            _troupeauManager = troupeauManager;
        }

        /// <summary>
        /// Valid only when the occurrence date is set, equals the reception date exactly (time
        /// included) and is no earlier than midnight one year back; a date 13 months ago fails.
        /// </summary>
        public async Task<bool> AreOCR_DTEAndRCV_DTEValid(DateTime OCR_DTE, DateTime RCV_DTE)
        {
            try
            {
                return OCR_DTE != default
                       && OCR_DTE == RCV_DTE
                       && OCR_DTE >= DateTime.Now.AddYears(-1).Date;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsAnimalListNotEmpty(List<Animal> animalList)
        {
            try
            {
                // A null list throws here and is reported, so null also yields false.
                return animalList.Any();
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        /// <summary>
        /// This check has no try block, so repository or manager exceptions reach the caller.
        /// </summary>
        public async Task<bool> IsAnyOfTheseMelrezaAlreadyOutOfTheHerd(SanitraceNotification notification)
        {
            var animalRepository = AppContainer.Container.Resolve<IAnimalRepository>();
            foreach (var melrezaId in notification.AnimalList.Select(b => b.REF_NBR).ToList())
            {
                // Animals missing from the local repository are skipped rather than counted as out
                // of the herd.
                var animal = await animalRepository.GetAsync(a => a.REF_NBR == melrezaId);
                if (animal != null)
                {
                    // An animal counts as out of the herd when its NotificationId matches a stored
                    // movement notification or, failing that, a food-chain one; the first such
                    // animal ends the loop with true.
                    var isMouvement = await AppContainer.Container.Resolve<IMovementNotificationManager>().Any(n => n.Id == animal.NotificationId);
                    if (!isMouvement)
                        isMouvement = await AppContainer.Container.Resolve<IFoodChainNotificationManager>().Any(n => n.Id == animal.NotificationId);
                    if (isMouvement)
                        return true;
                }
            }

            return false;
        }

        public async Task<bool> IsPRENEUR_IDValid(SanitraceNotification notification)
        {
            try
            {
                // The taker needs both a Preneur object and a party with code DLR whose CDE is not
                // blank.
                if (notification.Preneur == null ||
                    notification.PartyList.FirstOrDefault(p => p.NPTP_CDE == "DLR") == null)
                    return false;
                var prop = notification.Preneur;
                var prenuerId = notification.PartyList.Where(p => p.NPTP_CDE == "DLR").Select(p => p.CDE).FirstOrDefault();

                if (string.IsNullOrWhiteSpace(prenuerId))
                    return false;

                var isPRENEUR_IDOk = true;
                switch (notification.NotificationType)
                {
                    // An Unknown type always rejects the taker.
                    case NotificationType.Unknown:
                        isPRENEUR_IDOk = false;
                        break;

                    case NotificationType.Entree:
                        // While offline, Entree, FoodChain and Sanitrace return true without any
                        // lookup.
                        if (!CrossConnectivity.Current.IsConnected)
                            return true;

                        var operatorNumber = prop.NumeroOperateur;
                        // Searches the operator first among Qualicert/Qualiviande favorites, then
                        // as Abattoir; no match in either search means invalid.
                        prop = await _favoriManager.SearchForOne(operatorNumber, UserType.Qualicert, UserType.Qualiviande);

                        if (prop == null)
                        {
                            prop = await _favoriManager.SearchForOne(operatorNumber,
                                UserType.Abattoir, UserType.Abattoir);
                            if (prop == null)
                                return false;
                        }

                        // A Qualicert favorite is valid only if downloading its herd returns at
                        // least one entry; otherwise a Qualiviande or Abattoir flag is enough.
                        if (prop.UserType.HasFlag(UserType.Qualicert))
                        {
                            isPRENEUR_IDOk &=
                                (await _troupeauManager.DownloadFromFavori(prop.NumeroOperateur)).Any();
                        }
                        else
                        {
                            isPRENEUR_IDOk &= prop.UserType.HasFlag(UserType.Qualiviande) ||
                                              prop.UserType.HasFlag(UserType.Abattoir);
                        }

                        break;

                    case NotificationType.Mouvement:
                        // Mouvement accepts only this one fixed operator number.
                        isPRENEUR_IDOk &= prop.NumeroOperateur == "BE03313736";
                        break;

                    case NotificationType.FoodChain:
                        if (!CrossConnectivity.Current.IsConnected)
                            return true;
                        // FoodChain only requires the operator to exist as a Marchand favorite.
                        prop = await _favoriManager.SearchForOne(prop.NumeroOperateur,
                            UserType.Marchand, UserType.Marchand);
                        if (prop == null)
                            return false;
                        break;

                    case NotificationType.Sanitrace:
                        if (!CrossConnectivity.Current.IsConnected)
                            return true;
                        // Sanitrace returns here directly: valid when a Qualiviande or Abattoir
                        // favorite matches.
                        return await _favoriManager.SearchForOne(prop.NumeroOperateur,
                            UserType.Qualiviande, UserType.Abattoir) != null;
                }

                // A type not matched by any case keeps the initial true.
                return isPRENEUR_IDOk;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsREF_NBRValid(string REF_NBR)
        {
            try
            {
                // Returns true for any REF_NBR value.
                return true;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsSNUN_CDEValid(string SNUN_CDE)
        {
            try
            {
                // Returns true for any SNUN_CDE value.
                return true;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }

        public async Task<bool> IsVERSIONValid(string VERSION, List<Animal> animalList)
        {
            try
            {
                // Returns true for any version and animal list.
                return true;
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }
    }
}
