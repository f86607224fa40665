using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification.SubEntity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.BU.Interface
{
    /// <summary>
    /// Cattle keyed by ear tag: local herd lists, lots and exits, plus the registry look-ups made
    /// for births, exits and QR codes.
    /// </summary>
    public interface IMelrezaManager : IBaseSyncOneWayManager<MelrezaEntity, string>
    {
        Task<List<MelrezaEntity>> CheckForIa(string mamanBoucle, DateTime birthdate);

        /// <summary>
        /// A numeric answer from the registry replaces the animal's passport version.
        /// </summary>
        Task<bool> CheckPassportVersionAtThisTime(Animal melreza, string troupeauId, DateTime date);

        Task<bool> DeleteLot(List<MelrezaEntity> melrezaList);

        /// <summary>
        /// Replaces the herd's animals with the registry list.
        /// </summary>
        Task<ResponseEntity<MelrezaEntity>> Download(string troupeau);

        Task<bool> DownloadLastBirthGiven(MelrezaEntity melreza);

        /// <summary>
        /// Fetches one animal from the registry without saving it.
        /// </summary>
        Task<MelrezaEntity> DownloadOne(string boucle, string troupeau = null);

        Task<List<MelrezaEntity>> GetAllByTroupeau(string numeroTroupeau);

        Task<List<MelrezaEntity>> GetAllFromAnimalList(List<Animal> animalList);

        Task<List<MelrezaEntity>> GetAllFromLotNumber(Guid numero);

        Task<List<MelrezaEntity>> GetAllFromSortieNumber(Guid numero);

        Task<IEnumerable<string>> GetAllMelrezaWithEndingWith(string numeroBoucle);

        Task<List<MelrezaEntity>> GetAlphaMale(MelrezaEntity melreza);

        /// <summary>
        /// Local store first, then the registry.
        /// </summary>
        Task<MelrezaEntity> GetOne(string id);

        Task<string> GetSecurityCode(string id);

        Task<bool> IsItTransportable(MelrezaEntity melreza);

        Task<MelrezaEntity> IsMumAnAchatRecent(string numeroBoucle);

        Task<string> ToQRSanitelString(MelrezaEntity melreza);

        Task<bool> UpdateLot(List<MelrezaEntity> melrezaList, Guid lotId);

        Task<bool> UpdateSortie(List<Animal> melrezaList, Guid sortieId);

        /// <summary>
        /// The tags are given as one comma-separated string.
        /// </summary>
        Task UpdateSortie(string melrezaList, Guid sortieId);

        Task<MelrezaEntity> WasItPartOfThisHerdAtThisTime(string boucle, string troupeauId, DateTime date);

        /// <summary>
        /// Null means the check could not be made.
        /// </summary>
        Task<bool?> WasMotherPartOfThisHerdAtThisTime(string boucle, string troupeauId, DateTime date);

        string WhyIsItNotTransportable(MelrezaEntity melreza);
    }
}
