using System;

namespace Melreza.Core.Models.Views.Pages.Accueil.Control
{
    /// <summary>
    /// Représente un bouton du menu sous forme d'entité
    /// </summary>
    public class MasterButton
    {
        /// <summary>
        /// Le titre du bouton
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// La source de l'icone
        /// </summary>
        public string IconSource { get; set; }
        /// <summary>
        /// Le type de la page vers laquelle, ce bouton mène lorsqu'il est sélectionné
        /// </summary>
        public Type TargetType { get; set; }
    }
}
