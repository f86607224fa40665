/*
 * A birth declaration stored in NaissanceEntity under a string Id; ToMelreza turns it into a new,
 * owned MelrezaEntity. Defect codes sit in an in-memory list that the conversion joins into one
 * string. Many other birth details, such as weight, race and vitality, are not carried into the
 * result, and several result fields receive fixed values instead.
 */
using System;
using System.Collections.Generic;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using SQLite;

namespace Melreza.Core.Models
{
    [Table("NaissanceEntity")]
    public class NaissanceEntity : BaseEntity, IHasPrimaryKey<string>
    {
        [PrimaryKey] public string Id { get; set; }
        public string Numero_De_Naissance { get; set; }
        public string Numero_de_boucle { get; set; }
        public string Nom { get; set; }
        public DateTime Date_de_naissance { get; set; }
        public DateTime Date_de_deces { get; set; }
        public string Couleur_robe { get; set; }
        public Enumerator.Sexe Sexe { get; set; }
        public Enumerator.TypeRacial Type_racial { get; set; }
        public string Numero_Mere { get; set; }
        public string Numero_Mere_genetique { get; set; }
        public string Numero_du_pere { get; set; }
        public Enumerator.MelrezaOriginPere Origine_du_pere { get; set; }

        /// <summary>
        /// Ignored by SQLite-net, so on a row loaded from the table this list is null until it is
        /// set; ToMelreza treats null as empty.
        /// </summary>
        [Ignore] public List<string> Defaut { get; set; }

        public string Aptitude_a_boire { get; set; }
        public string Conformation { get; set; }
        public string Veau_au_pis { get; set; }
        public string Ossature { get; set; }
        public string Format { get; set; }
        public string Race { get; set; }
        public int Nombre_de_velage { get; set; }
        public int Poids { get; set; }
        public string Numero_de_troupeau { get; set; }
        public Enumerator.TypeNaissance Type_de_naissance { get; set; }
        public string Age_avorton { get; set; }
        public string Vitalite { get; set; }
        public string Presentation { get; set; }
        public string Type_de_velage { get; set; }
        public bool Inscription_HB { get; set; }
        public string Cause_disparition { get; set; }
        public string Age_disparition { get; set; }

        /// <summary>
        /// Not a column, so only the in-memory object carries IsValid.
        /// </summary>
        [Ignore] public bool IsValid { get; set; }
        public DateTime Date_De_Declaration { get; set; }

        public MelrezaEntity ToMelreza()
        {
            // Joins the defects with ", ": ["A","B","C"] gives "A, B, C", ["A"] gives "A", and a
            // null or empty list leaves Defauts null.
            string Defauts = null;
            foreach (var line in Defaut ?? new List<string>())
            {
                if (Defaut.Count > 1)
                {
                    if (line == Defaut[(Defaut.Count - 1)])
                    {
                        Defauts += line;
                    }
                    else
                    {
                        Defauts = Defauts + line + ", ";
                    }
                }
                else if (Defaut.Count == 1)
                {
                    Defauts = line;
                }
            }

            // The tag number becomes the animal's Id, and the herd number fills both
            // NumeroDeTroupeau and NumeroEtablissement; robe, health statuses, check digit, price,
            // lot and provenance are set to fixed values rather than read from the declaration.
            return new MelrezaEntity()
            {
                Id = Numero_de_boucle,
                DateNaissance = Date_de_naissance,
                Robe = "LBR",
                TypeRacial = this.Type_racial.ToString(),
                NumeroBoucleMere = Numero_Mere,
                NumeroDeTroupeau = this.Numero_de_troupeau,
                NumeroEtablissement = this.Numero_de_troupeau,
                StatusIBR = "IBR 3-1-1",
                StatusBVD = "BVD 4-1-1",
                Owned = true,
                CheckDigit = 1,
                Prix = 0,
                Nom = this.Nom,
                Defaut = Defauts,
                Lot = Guid.Empty,
                Provenance = Enumerator.Provenance.Inconnu
            };
        }
    }
}
