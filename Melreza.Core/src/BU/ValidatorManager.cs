/*
 * Validates notifications before they are sent and reports the result as a ValidatorEntity, with
 * IsValid, a single user-facing Message and identifier strings gathered in IdList. The two public
 * ValidateAsync overloads choose a private routine by notification subtype or by list size.
 * Food-chain and movement notifications first pass through CommonValidations and then add their
 * own checks. Animal birth notifications run a long chain of field and mother checks, and a
 * two-item list adds multiple-birth checks on top. Every check appends to one shared result, so
 * its order decides which message the caller sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.Validation;
using Melreza.Core.Service.Validation.Interface;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Most checks follow one rule: a failure sets Message only while the result is still valid, so
    /// the first failing check usually supplies the message, and every failure after that only adds
    /// identifiers and keeps IsValid false. A few checks overwrite Message unconditionally, and
    /// those are noted where they occur.
    /// </summary>
    public class ValidatorManager : IValidatorManager
    {
        /// <summary>
        /// Used for food-chain checks and also for the buyer check on movement notifications.
        /// </summary>
        private readonly IFoodChainNotificationValidatorService _foodChainNotificationValidatorService;
        /// <summary>
        /// Only passed to CommonValidations; movement validation has no other check that uses this
        /// service.
        /// </summary>
        private readonly IMovementNotificationValidatorService _movementNotificationValidatorService;
        /// <summary>
        /// Supplies every birth-specific check in the two ValidateAnimalNotification overloads.
        /// </summary>
        private readonly IAnimalNotificationValidatorService _animalNotificationValidatorService;

        public ValidatorManager(
            IFoodChainNotificationValidatorService foodChainNotificationValidatorService,
            IMovementNotificationValidatorService movementNotificationValidatorService,
            IAnimalNotificationValidatorService animalNotificationValidatorService)
        {
            _foodChainNotificationValidatorService = foodChainNotificationValidatorService;
            _movementNotificationValidatorService = movementNotificationValidatorService;
            _animalNotificationValidatorService = animalNotificationValidatorService;
        }

        /// <summary>
        /// Returns null, not an invalid result, when the subtype is not handled or when any check
        /// throws, so callers must handle a null result.
        /// </summary>
        public async Task<ValidatorEntity> ValidateAsync(SanitraceNotification notification)
        {
            try
            {
                // The FoodChainNotification test runs first, so an object matching both patterns
                // is validated as a food-chain notification.
                if (notification is FoodChainNotification foodChainNotification)
                {
                    return await ValidateFoodChainNotification(foodChainNotification);
                }
                if (notification is MovementNotification movementNotification)
                {
                    return await ValidateMovementNotification(movementNotification);
                }
                return null;
            }
            catch (Exception e)
            {
                #region Log

                // The exception is logged through the service resolved from the static container,
                // then control falls through to the final return null.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);

                #endregion
            }

            return null;
        }

        /// <summary>
        /// The list size picks the path: one item gets single-birth validation, two items get
        /// single plus multiple-birth validation, and zero or three or more items give IsValid
        /// false with no message or identifiers.
        /// </summary>
        public async Task<ValidatorEntity> ValidateAsync(List<AnimalNotification> listNotification)
        {
            try
            {
                // A null list makes the LINQ Count call throw, and the catch turns that into a
                // null result.
                switch (listNotification.Count())
                {
                    case 1:
                        // With one element, Last() is that same element.
                        return await ValidateAnimalNotification(listNotification.Last());
                    case 2:
                        return await ValidateAnimalNotification(listNotification);
                    default:
                        return new ValidatorEntity
                        {
                            IsValid = false
                        };
                }
            }
            catch (Exception e)
            {
                // Unlike the other overload, this one returns null directly from the catch block.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);

                return null;
            }
        }

        #region FoodChain

        private async Task<ValidatorEntity> ValidateFoodChainNotification(FoodChainNotification notification)
        {
            // The result starts valid, and each failing check below can only turn it invalid.
            ValidatorEntity ValidationResult = new ValidatorEntity { IsValid = true };

            await CommonValidations(_foodChainNotificationValidatorService, notification, ValidationResult);

            // The buyer failure adds "AcheteurBtn" whether or not an earlier check already set the
            // message.
            if (!await _foodChainNotificationValidatorService.IsPRENEUR_IDValid(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertAcheteurNotValid;
                }
                ValidationResult.IdList.Add("AcheteurBtn");
                ValidationResult.IsValid = false;
            }

            // The ICA check overwrites Message unconditionally. For example, if the buyer check
            // fails first and this one fails too, Message ends as AlertInvalidICA. It adds no
            // identifier.
            if (!await _foodChainNotificationValidatorService.AreIcaValid(notification.TreatmentList))
            {
                ValidationResult.IsValid = false;
                ValidationResult.Message = AppResources.AlertInvalidICA;
            }

            // Only keeps the first-failure message rule when the result is still valid.
            if (!await _foodChainNotificationValidatorService.IsETIQUETTE_ABATTOIRValid("always return true"))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertInvalidAbattoir;
                }
                ValidationResult.IsValid = false;
            }

            return ValidationResult;
        }

        #endregion

        #region Movement

        private async Task<ValidatorEntity> ValidateMovementNotification(MovementNotification notification)
        {
            ValidatorEntity ValidationResult = new ValidatorEntity { IsValid = true };

            // Shared checks run first, so their message takes priority over the buyer check below.
            await CommonValidations(_movementNotificationValidatorService, notification, ValidationResult);

            // The buyer check here goes through the food-chain validator service and receives the
            // movement notification as its argument.
            if (!await _foodChainNotificationValidatorService.IsPRENEUR_IDValid(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertAcheteurNotValid;
                }
                ValidationResult.IdList.Add("AcheteurBtn");
                ValidationResult.IsValid = false;
            }

            return ValidationResult;
        }

        #endregion

        #region AnimalNotification

        /// <summary>
        /// Has no try/catch of its own. Any exception, such as an empty AnimalList at the indexing
        /// below or a failed mother lookup, reaches the catch in the public ValidateAsync and ends
        /// as a null result.
        /// </summary>
        private async Task<ValidatorEntity> ValidateAnimalNotification(AnimalNotification notification)
        {
            ValidatorEntity ValidationResult = new ValidatorEntity { IsValid = true };

            // Tag selection is required only when the birth type is neither Avorton nor Single.
            // The && short-circuits, so the service is not called for those two types.
            if (notification.TypeNaissance != TypeNaissance.Avorton
                && notification.TypeNaissance != TypeNaissance.Single
                && !_animalNotificationValidatorService.IsThereOneBoucleSelelected(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertSelectOneBoucle;
                }

                ValidationResult.IdList.Add("NumeroDeBoucle");
                ValidationResult.IsValid = false;
            }

            // This check fails when the service returns true, which is the reverse of the other
            // checks. It flags "NumeroDeLaMere".
            if (await _animalNotificationValidatorService.HasMotherBeenDeclaredRecently(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertMotherHasGivenNonMultipleBirthRecently;
                }

                ValidationResult.IdList.Add("NumeroDeLaMere");
                ValidationResult.IsValid = false;
            }

            // The stock check has the same birth-type exemption as the tag-selection check. Both
            // add "NumeroDeBoucle", so one field can be flagged by two checks.
            if (notification.TypeNaissance != TypeNaissance.Avorton
                && notification.TypeNaissance != TypeNaissance.Single
                && !await _animalNotificationValidatorService.IsBirthREF_NBRInStock(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertBoucleNotInStock;
                }

                ValidationResult.IdList.Add("NumeroDeBoucle");
                ValidationResult.IsValid = false;
            }

            if (!await _animalNotificationValidatorService.IsBTH_DTEValid(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertBirthDateNotValid;
                }
                ValidationResult.IdList.Add("DateDeNaissance");
                ValidationResult.IsValid = false;
            }

            // The abortion-age check applies only to Avorton, the type that the earlier checks
            // exempt.
            if (notification.TypeNaissance == TypeNaissance.Avorton)
            {
                if (!await _animalNotificationValidatorService.IsAvortonAgeValid(notification))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = AppResources.AlertAgeAvortonRequired;
                    }
                    ValidationResult.IdList.Add("AgeAvorton");
                    ValidationResult.IsValid = false;
                }
            }

            // The death-date check runs for every birth type except Mort and a live birth, which
            // has no death date.
            if (notification.TypeNaissance != TypeNaissance.Mort
                && notification.TypeNaissance != TypeNaissance.NaissanceNormale
                && !await _animalNotificationValidatorService.IsDTH_DTEValid(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertDateDeathNotValid;
                }
                ValidationResult.IdList.Add("DateDeDeces");
                ValidationResult.IsValid = false;
            }

            // Breed, coat and sex are read from the first animal in AnimalList. A null code fails
            // just like a code that is not a key of the matching Constant dictionary.
            if (notification.AnimalList[0].ANRT_CDE == null || !Constant.TypeRacial().Keys.Contains(notification.AnimalList[0].ANRT_CDE))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertRaceNotValid;
                }
                ValidationResult.IdList.Add("TypeRacialField");
                ValidationResult.IsValid = false;
            }

            // Coat and sex are not checked for Avorton, so an abortion notification needs only a
            // valid breed code.
            if (notification.TypeNaissance != TypeNaissance.Avorton)
            {
                if (notification.AnimalList[0].HRTP_CDE == null || !Constant.Robe().Keys.Contains(notification.AnimalList[0].HRTP_CDE))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = AppResources.AlertRobeNotValid;
                    }
                    ValidationResult.IdList.Add("Robe");
                    ValidationResult.IsValid = false;
                }

                if (notification.AnimalList[0].GNDR_CDE == null || !Constant.Sexe().Keys.Contains(notification.AnimalList[0].GNDR_CDE))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = AppResources.AlertSexNotValid;
                    }
                    ValidationResult.IdList.Add("Sexe");
                    ValidationResult.IsValid = false;
                }
            }

            // The mother lookup uses the last animal, while the breed, coat and sex checks above
            // use the first. The two differ only when AnimalList holds more than one animal.
            var newBorn = notification.AnimalList.Last();

            // IMelrezaManager is resolved from the static container on each call, not injected. A
            // null result from Get would throw on the next line.
            var motherMelreza = await AppContainer.Container.Resolve<IMelrezaManager>().Get(newBorn.ANML_REF_NBR_MHR);

            // Fails only for a ghost mother whose recorded death date is earlier than the
            // newborn's birth date. A non-ghost mother passes this check whatever her death date.
            if (motherMelreza.IsGhost && motherMelreza.DateDeces < newBorn.BTH_DTE)
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertMotherNotValid;
                }
                ValidationResult.IdList.Add("NumeroDeLaMere");
                ValidationResult.IsValid = false;
            }

            // The mother checks from here on each flag "NumeroDeLaMere", so this identifier can be
            // added several times in one pass.
            if (!await _animalNotificationValidatorService.IsMotherValid(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertChooseAMother;
                }
                ValidationResult.IdList.Add("NumeroDeLaMere");
                ValidationResult.IsValid = false;
            }

            if (!await _animalNotificationValidatorService.IsMotherOldEnough(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertMotherNotOldEnough;
                }
                ValidationResult.IdList.Add("NumeroDeLaMere");
                ValidationResult.IsValid = false;
            }

            if (!await _animalNotificationValidatorService.IsLastBirthForMotherFarEnough(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertMotherHasGivenBirthTooRecently;
                }
                ValidationResult.IdList.Add("NumeroDeLaMere");
                ValidationResult.IsValid = false;
            }

            // Only this check flags "NumeroDeLaMereGenetique".
            if (!await _animalNotificationValidatorService.IsGeneticMotherValid(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertGeneticMotherNotValid;
                }
                ValidationResult.IdList.Add("NumeroDeLaMereGenetique");
                ValidationResult.IsValid = false;
            }

            // A duplicate birth marks the result invalid but adds no identifier.
            if (!await _animalNotificationValidatorService.IsBirthNotAlreadyPresent(notification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertBirthAlreadyDone;
                }
                ValidationResult.IsValid = false;
            }

            return ValidationResult;
        }

        private async Task<ValidatorEntity> ValidateAnimalNotification(List<AnimalNotification> listNotification)
        {
            // This starting value is replaced at once by the single-birth result of the last
            // notification, and the multiple-birth checks then build on that result.
            ValidatorEntity ValidationResult = new ValidatorEntity { IsValid = true };

            ValidationResult = await ValidateAnimalNotification(listNotification.Last());

            // Both this check and the next overwrite Message unconditionally. When several
            // multiple-birth checks fail, the later of these two wins over any single-birth
            // message.
            if (!await _animalNotificationValidatorService.IsMultipleBirthREF_NBRValid(listNotification))
            {
                ValidationResult.Message = AppResources.AlertBoucleDéjaUtilisée;
                ValidationResult.IdList.Add("NumeroDeBoucle");
                ValidationResult.IsValid = false;
            }

            if (!await _animalNotificationValidatorService.IsMultipleBirthValid(listNotification))
            {
                ValidationResult.Message = AppResources.AlertNaissanceMultipleInvalide;
                ValidationResult.IsValid = false;
            }

            // The date and same-mother checks below follow the first-failure message rule again.
            // Since the two checks above always make the result invalid when they fail, these two
            // can only set the message when those passed.
            if (!await _animalNotificationValidatorService.IsMultipleBirthDateValid(listNotification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertBirthDateNotValid;
                }

                ValidationResult.IsValid = false;
            }

            if (!await _animalNotificationValidatorService.IsMultipleBirthNotForSameMother(listNotification))
            {
                if (ValidationResult.IsValid)
                {
                    ValidationResult.Message = AppResources.AlertMeresDifférentes;
                }

                ValidationResult.IsValid = false;
            }

            return ValidationResult;
        }

        /// <summary>
        /// The result is changed in place and exceptions are caught here, not rethrown. If one
        /// check throws, the flags and message set by earlier checks stay, the later checks are
        /// skipped and the result is marked invalid.
        /// </summary>
        private async Task CommonValidations(INotificationValidatorService validator, SanitraceNotification notification, ValidatorEntity ValidationResult)
        {
            try
            {
                // Unlike the other checks, this one fails when the service returns true. It adds
                // no identifier.
                if (await validator.IsAnyOfTheseMelrezaAlreadyOutOfTheHerd(notification))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = AppResources.AlertSomeOfTheMelrezaAreAlreadyGone;
                    }
                    ValidationResult.IsValid = false;
                }

                // Both dates are passed together, and a failure flags "DateDeSortieBtn".
                if (!await validator.AreOCR_DTEAndRCV_DTEValid(notification.OCR_DTE, notification.RCV_DTE))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = AppResources.AlertPickSortieDate;
                    }
                    ValidationResult.IdList.Add("DateDeSortieBtn");
                    ValidationResult.IsValid = false;
                }

                if (!await validator.IsAnimalListNotEmpty(notification.AnimalList))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = AppResources.AlertPickAtLeastOneAnimal;
                    }
                    ValidationResult.IsValid = false;
                }

                if (!await validator.IsREF_NBRValid("always return true"))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = AppResources.AlertAnimalNotValid;
                    }
                    ValidationResult.IsValid = false;
                }

                if (!await validator.IsSNUN_CDEValid("always return true"))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = AppResources.AlertTroupeauNotValid;
                    }
                    ValidationResult.IsValid = false;
                }
                // The animal list is passed along with the string. The message here is a French
                // literal, not a value from AppResources.
                if (!await validator.IsVERSIONValid("always return true", notification.AnimalList))
                {
                    if (ValidationResult.IsValid)
                    {
                        ValidationResult.Message = "Veuillez choisir un animal avec une version de passeport valide";
                    }
                    ValidationResult.IsValid = false;
                }
            }
            catch (Exception e)
            {
                // Invalid is forced even if every check that ran had passed. The exception is then
                // logged, not rethrown, so the caller keeps running its own checks on the same
                // result.
                ValidationResult.IsValid = false;

                #region Log

                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);

                #endregion
            }
        }
        #endregion
    }
}
