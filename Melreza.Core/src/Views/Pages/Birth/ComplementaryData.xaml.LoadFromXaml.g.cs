using global::System;
using global::System.Collections.Generic;
using global::System.Text;
using global::Xamarin.Forms;
using global::Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Birth
{
    public partial class ComplementaryData : global::Xamarin.Forms.ContentPage
    {
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Melreza.Core.Views.Pages.Birth.ComplementaryData));
            SortieStackPanel = this.FindByName<global::Xamarin.Forms.Grid> ("SortieStackPanel");
            GridImage = this.FindByName<global::Xamarin.Forms.Grid> ("GridImage");
            logoVelvalin = this.FindByName<global::Xamarin.Forms.Image> ("logoVelvalin");
            logoAwe = this.FindByName<global::Xamarin.Forms.Image> ("logoAwe");
            logoSyrefen = this.FindByName<global::Xamarin.Forms.Image> ("logoSyrefen");
            logoLanreto = this.FindByName<global::Xamarin.Forms.Image> ("logoLanreto");
            DaScroll = this.FindByName<global::Xamarin.Forms.ScrollView> ("DaScroll");
            Container = this.FindByName<global::Xamarin.Forms.StackLayout> ("Container");
            ExtFrame = this.FindByName<global::Xamarin.Forms.Frame> ("ExtFrame");
            IntFrame = this.FindByName<global::Xamarin.Forms.Frame> ("IntFrame");
            InscriptionHBLB = this.FindByName<global::Xamarin.Forms.Label> ("InscriptionHBLB");
            InscriptionHBStackPNL = this.FindByName<global::Xamarin.Forms.StackLayout> ("InscriptionHBStackPNL");
            RadioYes = this.FindByName<global::Xamarin.Forms.Image> ("RadioYes");
            RadioSelectedYes = this.FindByName<global::Xamarin.Forms.Image> ("RadioSelectedYes");
            InscriptionHBYesLabel = this.FindByName<global::Xamarin.Forms.Label> ("InscriptionHBYesLabel");
            RadioNo = this.FindByName<global::Xamarin.Forms.Image> ("RadioNo");
            RadioSelectedNo = this.FindByName<global::Xamarin.Forms.Image> ("RadioSelectedNo");
            InscriptionHBNoLabel = this.FindByName<global::Xamarin.Forms.Label> ("InscriptionHBNoLabel");
            NomDuVeau = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("NomDuVeau");
            TypeDeVelage = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("TypeDeVelage");
            NombreDeVelage = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("NombreDeVelage");
            Race = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Race");
            Poids = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Poids");
            TypePoids = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("TypePoids");
            Format = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Format");
            Ossature = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Ossature");
            notNormalStackPNL = this.FindByName<global::Xamarin.Forms.StackLayout> ("notNormalStackPNL");
            AgeDisparition = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("AgeDisparition");
            CauseDisparition = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("CauseDisparition");
            BiotequeStackPNL = this.FindByName<global::Xamarin.Forms.StackLayout> ("BiotequeStackPNL");
            Vitalite = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Vitalite");
            Presentation = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Presentation");
            AptitudeABoire = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("AptitudeABoire");
            Conformation = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Conformation");
            PerimThoracique = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("PerimThoracique");
            VeauAuPis = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("VeauAuPis");
            Defauts = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Defauts");
            ColostrumStack = this.FindByName<global::Xamarin.Forms.StackLayout> ("ColostrumStack");
            colostrumLabel = this.FindByName<global::Xamarin.Forms.Label> ("colostrumLabel");
            Origine = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Origine");
            TauxIgG = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("TauxIgG");
            Conservation = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Conservation");
            Delai = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Delai");
            Quantite = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Quantite");
            Commentaire = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Commentaire");
            Scroll = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Scroll");
            Suivant = this.FindByName<global::Melreza.Core.Views.CustomControls.DefaultButton> ("Suivant");
        }
    }
}
