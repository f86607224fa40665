/*
 * Keeps a local copy of one complementary static-data record and its reference lists in step with
 * a remote API. Download fetches XML, parses it into a ResponseEntity and hands the record list to
 * InsertOrUpdateAsync. That method writes each record through InsertOrUpdate: the parent row
 * first, then every item of each child list into its own repository. Reading goes the other way:
 * GetFromUserLanguageCode loads the record stored under the fixed id "TheOne", and GetChildren
 * fills each of its lists with every row of the matching repository. Get and GetOne return the
 * parent row alone, and the child repositories set in the constructor are shared by the read and
 * write paths.
 */
using Autofac;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Api;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Common.CustomException;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using Melreza.Core.Service.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melreza.Core.DAL.Repositories.ComplementaryStaticData.Interface;

namespace Melreza.Core.BU
{
    /// <summary>
    /// The base class receives the main repository and the entity name
    /// "ComplementaryStaticDataEntity", the same string Download passes to ApiClient.Connect.
    /// </summary>
    public class ComplementaryStaticDataManager :  BaseSyncOneWayManager<ComplementaryStaticDataEntity, string>, IComplementaryStaticDataManager
    {
        /// <summary>
        /// One repository per child list. Each one is written item by item in InsertOrUpdate and
        /// read back in full by GetChildren.
        /// </summary>
        private IAgeDisparitionRepository _ageDisparitionRepository;
        private IAptitudeBoireRepository _aptitudeBoireRepository;
        private ICategoriePoidsRepository _categoriePoidsRepository;
        private IConformationViandeRepository _conformationViandeRepository;
        private IDefautRepository _defautRepository;
        private IFormatLaitierRepository _formatLaitierRepository;
        private IMortaliteRepository _mortaliteRepository;
        private IMotifAbattageRepository _motifAbattageRepository;
        private IMotifVenteRepository _motifVenteRepository;
        private IOssatureRepository _ossatureRepository;
        private IPresentationRepository _presentationRepository;
        private IRaceRepository _raceRepository;
        private ITypeDeVelageRepository _typeDeVelageRepository;
        private ITypePoidsRepository _typePoidsRepository;
        private IVeauxPisRepository _veauxPisRepository;
        private IVelageRepository _velageRepository;
        private IVitaliteRepository _vitaliteRepository;

        /// <summary>
        /// Colostrum child repositories. Several of these types lack the Repository suffix, but
        /// they are used the same way, through GetAllAsync and InsertOrUpdateAsync.
        /// </summary>
        private IColostrumOriginRepository _originRepository;
        private IColostrumTauxIgg _colostrumTauxIggRepository;
        private IColostrumConservation _colostrumConservationRepository;
        private IColostrumQuantite _colostrumQuantiteRepository;
        private IColostrumCommentaire _colostrumCommentaireRepository;
        private IColostrumDelai _colostrumDelaiRepository;
        /// <summary>
        /// Hands the main repository to the base and keeps one repository per child list. Nothing
        /// is read or written here, so construction does no storage or network work.
        /// </summary>
        public ComplementaryStaticDataManager(IComplementaryStaticDataRepository complementaryStaticDataRepository, IAgeDisparitionRepository ageDisparitionRepository, IAptitudeBoireRepository aptitudeBoireRepository, ICategoriePoidsRepository categoriePoidsRepository, IConformationViandeRepository conformationViandeRepository, IDefautRepository defautRepository, IFormatLaitierRepository formatLaitierRepository, IMortaliteRepository mortaliteRepository, IMotifAbattageRepository motifAbattageRepository, IMotifVenteRepository motifVenteRepository, IOssatureRepository ossatureRepository, IPresentationRepository presentationRepository, IRaceRepository raceRepository, ITypeDeVelageRepository typeDeVelageRepository, ITypePoidsRepository typePoidsRepository, IVeauxPisRepository veauxPisRepository, IVelageRepository velageRepository, IVitaliteRepository vitaliteRepository, IColostrumOriginRepository originRepository, IColostrumTauxIgg colostrumTauxIggRepository, IColostrumConservation colostrumConservationRepository, IColostrumQuantite colostrumQuantiteRepository, IColostrumCommentaire colostrumCommentaireRepository, IColostrumDelai colostrumDelaiRepository) : base(complementaryStaticDataRepository, "ComplementaryStaticDataEntity")
        {
            _ageDisparitionRepository = ageDisparitionRepository;
            _aptitudeBoireRepository = aptitudeBoireRepository;
            _categoriePoidsRepository = categoriePoidsRepository;
            _conformationViandeRepository = conformationViandeRepository;
            _defautRepository = defautRepository;
            _formatLaitierRepository = formatLaitierRepository;
            _mortaliteRepository = mortaliteRepository;
            _motifAbattageRepository = motifAbattageRepository;
            _motifVenteRepository = motifVenteRepository;
            _ossatureRepository = ossatureRepository;
            _presentationRepository = presentationRepository;
            _raceRepository = raceRepository;
            _typeDeVelageRepository = typeDeVelageRepository;
            _typePoidsRepository = typePoidsRepository;
            _veauxPisRepository = veauxPisRepository;
            _velageRepository = velageRepository;
            _vitaliteRepository = vitaliteRepository;

            _originRepository = originRepository;
            _colostrumTauxIggRepository = colostrumTauxIggRepository;
            _colostrumConservationRepository = colostrumConservationRepository;
            _colostrumQuantiteRepository = colostrumQuantiteRepository;
            _colostrumCommentaireRepository = colostrumCommentaireRepository;
            _colostrumDelaiRepository = colostrumDelaiRepository;

        }

        public  async Task<bool> Download()
        {
            try
            {
                // Fetches the XML payload for this entity. A SynchronizationException raised here
                // or during parsing is rewrapped in the first catch below.
                var xmlResult = await ApiClient.Connect("ComplementaryStaticDataEntity");
                // Parses the payload using "ResponseEntity" as the root element name. The result
                // carries a Success flag and the list of records in ObjectList.
                var responseEntity = XmlParser<ResponseEntity<ComplementaryStaticDataEntity>>.XmlToObject(xmlResult, "ResponseEntity");

                // When the server reports failure, nothing is written and the method returns false
                // instead of throwing.
                if (responseEntity.Success)
                {
                    // The bool from InsertOrUpdateAsync is not used. A true result here means the
                    // server call succeeded, not that every local write did.
                    await InsertOrUpdateAsync(responseEntity.ObjectList);
                    return true;
                }

                return false;
            }

            catch (SynchronizationException e)
            {
                // Rethrows sync failures as a new SynchronizationException built from the concrete
                // runtime type name and the caught exception.
                throw new SynchronizationException(GetType().Name, e);
            }
            catch (Exception e)
            {
                // Any other error is posted to the exception service, which is resolved from the
                // global container at this point. The error is then swallowed and becomes a false
                // result.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
                return false;
            }
        }
        /// <summary>
        /// Loads the single parent row under the fixed key "TheOne" and then attaches every child
        /// list. The bool from GetChildren is discarded, so if list loading fails the record is
        /// still returned, with only the lists set before the failure. If no row is found and
        /// GetByIdAsync returns null, GetChildren throws on its first assignment, catches the
        /// error, and null is returned.
        /// </summary>
        public async Task<ComplementaryStaticDataEntity> GetFromUserLanguageCode()
        {
            var data = await Repository.GetByIdAsync("TheOne");
            await GetChildren(data);
            return data;
        }

        /// <summary>
        /// Replaces each list on data with all rows of its repository, without filtering by parent.
        /// Lists load one after another in a fixed order. An exception stops the loading at the
        /// failing repository, leaves earlier lists set and later ones unchanged, and returns
        /// false.
        /// </summary>
        private async Task<bool> GetChildren(ComplementaryStaticDataEntity data)
        {
            try
            {
                data.AgeDisparitionList = (await _ageDisparitionRepository.GetAllAsync()).ToList();
                data.AptitudeBoireList = (await _aptitudeBoireRepository.GetAllAsync()).ToList();
                data.CategoriePoidsList = (await _categoriePoidsRepository.GetAllAsync()).ToList();
                data.ConformationViandeList = (await _conformationViandeRepository.GetAllAsync()).ToList();
                data.DefautList = (await _defautRepository.GetAllAsync()).ToList();
                data.FormatLaitierList = (await _formatLaitierRepository.GetAllAsync()).ToList();
                data.MortaliteList = (await _mortaliteRepository.GetAllAsync()).ToList();
                data.MotifAbattageList = (await _motifAbattageRepository.GetAllAsync()).ToList();
                data.MotifVenteList = (await _motifVenteRepository.GetAllAsync()).ToList();
                data.OssatureList = (await _ossatureRepository.GetAllAsync()).ToList();
                data.PresentationList = (await _presentationRepository.GetAllAsync()).ToList();
                data.RaceList = (await _raceRepository.GetAllAsync()).ToList();
                data.TypeDeVelage = (await _typeDeVelageRepository.GetAllAsync()).ToList();
                data.TypePoidsList = (await _typePoidsRepository.GetAllAsync()).ToList();
                data.VeauxPisList = (await _veauxPisRepository.GetAllAsync()).ToList();
                data.VelageList = (await _velageRepository.GetAllAsync()).ToList();
                data.VitaliteList = (await _vitaliteRepository.GetAllAsync()).ToList();

                // Colostrum lists are read in the same order that InsertOrUpdate writes them.
                data.ColostrumOrigin = (await _originRepository.GetAllAsync()).ToList();
                data.ColostrumCommentaire = (await _colostrumCommentaireRepository.GetAllAsync()).ToList();
                data.ColostrumConservation = (await _colostrumConservationRepository.GetAllAsync()).ToList();
                data.ColostrumDelay = (await _colostrumDelaiRepository.GetAllAsync()).ToList();
                data.ColostrumQuantite = (await _colostrumQuantiteRepository.GetAllAsync()).ToList();
                data.ColostrumTauxIgg = (await _colostrumTauxIggRepository.GetAllAsync()).ToList();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Overrides the base lookup and returns only the parent row. Unlike
        /// GetFromUserLanguageCode, it does not load the child lists.
        /// </summary>
        public override Task<ComplementaryStaticDataEntity> Get(string id)
        {
            return GetOne(id);
        }

        public async Task<ComplementaryStaticDataEntity> GetOne(string id)
        {
            return await Repository.GetByIdAsync(id);
        }

        /// <summary>
        /// Base override that forwards to InsertOrUpdateAsync with the default transmit state.
        /// </summary>
        public override async Task<bool> InsertOrUpdateAll(IEnumerable<ComplementaryStaticDataEntity> entity)
        {
            return await InsertOrUpdateAsync(entity);
        }

        /// <summary>
        /// Writes the records in turn and awaits each one before starting the next. The result is
        /// overwritten on each pass, so the return value reflects only the last record: for [A
        /// fails, B succeeds] it returns true. An empty list skips the loop and returns true.
        /// </summary>
        public async Task<bool> InsertOrUpdateAsync(IEnumerable<ComplementaryStaticDataEntity> entityList, Enumerator.TransmitState state = Enumerator.TransmitState.Transmit)
        {
            var result = true;

            foreach (var entity in entityList)
            {
                result = await InsertOrUpdate(entity);
            }

            return result;
        }

        /// <summary>
        /// Writes the parent row first, then each child item into its own repository. Because
        /// &amp;= on bool does not short-circuit, every item is still written after a failure. The
        /// result is true only if the parent and all items succeed: parent true and one child false
        /// gives false. Every list must be non-null, since foreach over a null list throws.
        /// </summary>
        public override async Task<bool> InsertOrUpdate(ComplementaryStaticDataEntity entity)
        {
            var result = await Repository.InsertOrUpdateAsync(entity);

            foreach (var e in entity.AgeDisparitionList)
            {
                result &= await _ageDisparitionRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.AptitudeBoireList)
            {
                result &= await _aptitudeBoireRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.CategoriePoidsList)
            {
                result &= await _categoriePoidsRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.ConformationViandeList)
            {
                result &= await _conformationViandeRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.DefautList)
            {
                result &= await _defautRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.FormatLaitierList)
            {
                result &= await _formatLaitierRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.MortaliteList)
            {
                result &= await _mortaliteRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.MotifAbattageList)
            {
                result &= await _motifAbattageRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.MotifVenteList)
            {
                result &= await _motifVenteRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.OssatureList)
            {
                result &= await _ossatureRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.PresentationList)
            {
                result &= await _presentationRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.RaceList)
            {
                result &= await _raceRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.TypeDeVelage)
            {
                result &= await _typeDeVelageRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.TypePoidsList)
            {
                result &= await _typePoidsRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.VeauxPisList)
            {
                result &= await _veauxPisRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.VelageList)
            {
                result &= await _velageRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.VitaliteList)
            {
                result &= await _vitaliteRepository.InsertOrUpdateAsync(e);
            }

            // Colostrum
            foreach (var e in entity.ColostrumOrigin)
            {
                // Colostrum items go through the same accumulate-and-continue pattern as the lists
                // above.
                result &= await _originRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.ColostrumCommentaire)
            {
                result &= await _colostrumCommentaireRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.ColostrumConservation)
            {
                result &= await _colostrumConservationRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.ColostrumDelay)
            {
                result &= await _colostrumDelaiRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.ColostrumQuantite)
            {
                result &= await _colostrumQuantiteRepository.InsertOrUpdateAsync(e);
            }

            foreach (var e in entity.ColostrumTauxIgg)
            {
                result &= await _colostrumTauxIggRepository.InsertOrUpdateAsync(e);
            }


            // There is no try block in this method, so an exception from any repository propagates
            // to the caller instead of becoming false. Through Download, such an exception reaches
            // its general catch and is reported there.
            return result;
        }
    }
}
