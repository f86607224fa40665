using SyneRex.CoreShared.Managers;
using Melreza.Core.BU.Interface;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.BU
{
    /// <summary>
    /// Vehicles of the operator and of the favourite contacts. They come down with the favourites
    /// and local changes go up through the base push.
    /// </summary>
    public class VehiculeManager : BaseSyncManager<VehiculeEntity, Guid>, IVehiculeManager
    {
        private IUserManager _userManager;

        public VehiculeManager(IVehiculeRepository vehiculeRepository, IUserManager userManager) : base(vehiculeRepository)
        {
            _userManager = userManager;
        }

        /// <summary>
        /// "currentUser" is replaced by the signed-in user's operator number.
        /// </summary>
        public async Task<List<VehiculeEntity>> GetAllFromUser(string numeroOperateur = "currentUser")
        {
            if (numeroOperateur == "currentUser")
            {
                numeroOperateur = (await _userManager.GetUser())?.Numero_Operateur;
            }

            return (await GetAll()).Where(v => v.User_NumeroOperateur == numeroOperateur).ToList();
        }
    }
}
