/*
 * A saved favourite operator, stored in FavoriEntity with a Guid key and a unique NumeroOperateur
 * column, plus herd, establishment and vehicle lists that live only in memory. The constructor
 * readies those lists and marks the favourite active and user-owned, and GetListUserTypes splits
 * the UserType flags into single values.
 */
using System;
using System.Collections.Generic;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using Newtonsoft.Json;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("FavoriEntity")]
    public class FavoriEntity : BaseEntity, IHasPrimaryKey<Guid>
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public string Nom { get; set; }
        public bool IsUserFavorite { get; set; }
        public Guid NotificationId { get; set; }

        /// <summary>
        /// [Unique] makes SQLite-net reject a second row with the same operator number; in JSON the
        /// property maps to the key Numero_Operateur.
        /// </summary>
        [Unique]
        [JsonProperty("Numero_Operateur")] public string NumeroOperateur { get; set; }

        public string User_Numero_Operateur { get; set; }
        public int Id_From_Cerise { get; set; }
        public Enumerator.UserType UserType { get; set; }
        public string LicencePlate { get; set; }
        public bool IsActive { get; set; }

        //Non persis dans la base
        [Ignore] public List<TroupeauEntity> TroupeauList { get; set; }

        [Ignore] public List<EtablissementEntity> EtablissementList { get; set; }

        [Ignore] public List<VehiculeEntity> VehiculesList { get; set; }

        /// <summary>
        /// The lists start empty rather than null, and a new favourite is active and marked as the
        /// user's own.
        /// </summary>
        public FavoriEntity()
        {
            this.Id = Guid.NewGuid();
            TroupeauList = new List<TroupeauEntity>();
            EtablissementList = new List<EtablissementEntity>();
            VehiculesList = new List<VehiculeEntity>();
            IsUserFavorite = true;
            IsActive = true;
        }

        /// <summary>
        /// Walks every declared UserType member and keeps those whose bits are all set in UserType;
        /// with A|B set it returns A and B, and a member valued zero, if one is declared, is always
        /// included because HasFlag of zero is true.
        /// </summary>
        public List<Enumerator.UserType> GetListUserTypes()
        {
            var list = new List<Enumerator.UserType>();
            foreach (Enumerator.UserType value in Enum.GetValues(UserType.GetType()))
            {
                if (UserType.HasFlag(value))
                {
                    list.Add(value);
                }
            }

            return list;
        }
    }
}
