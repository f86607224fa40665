/*
 * Collects the complementary details of a birth notification on a Xamarin.Forms page. The
 * constructor reads the last notification in the list it is given, loads the user's static choice
 * lists and the herd, builds a ComplementaryDataEntity, and then lays the page out for the birth
 * type and draws the herd's logos. Each *_Clicked handler shows an action sheet built from one
 * static list. When the user picks an item, the handler writes the chosen text to the label and
 * stores the matching key in the shared entity.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.ComplementaryStaticData;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.CustomControls;
using System;
using System.Dynamic;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.Models;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Birth
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComplementaryData : ContentPage
    {
        private readonly IComplementaryStaticDataManager _complementaryStaticDataManager;
        /// <summary>
        /// Choice lists in the user's language, loaded once in the constructor; Init and every
        /// click handler read from it, so it must be set before either runs.
        /// </summary>
        private ComplementaryStaticDataEntity _complementaryStaticData;

        /// <summary>
        /// Only the last entry of this list is read; it supplies the herd code, the ear tag and the
        /// birth type.
        /// </summary>
        List<AnimalNotification> _naissanceList;
        TroupeauEntity _troupeau;

        /// <summary>
        /// Accumulates the user's picks as keys rather than display text; each click handler
        /// overwrites one property when a pick is confirmed.
        /// </summary>
        ComplementaryDataEntity _complementaryDataEntity;

        string _nombreDeVelageSelonCERISE;
        /// <summary>
        /// Holds the last four characters of the ear tag, or null when the tag is blank.
        /// </summary>
        string _nomDuVeauLabelParDefaut;

        /// <summary>
        /// Set only when DefineLanguage's user lookup completes.
        /// </summary>
        bool _isLanguageDe;
        /// <summary>
        /// Starts as null, so it has three states: unset, true and false.
        /// </summary>
        bool? _herdbook = null;

        /// <summary>
        /// Localized entries of the static defect list, filled at the end of Init;
        /// DefaultSelectedList starts empty beside it.
        /// </summary>
        List<string> DefaultList { get; set; }
        List<string> DefaultSelectedList { get; set; }

        bool _shouldScrollDown;

        public ComplementaryData(List<AnimalNotification> animalNotificationList)
        {
            InitializeComponent();
            // InitVisual must run before Init, because Init replaces the name label text that
            // InitVisual sets.
            InitVisual();
            Icon = "naissance_blanc.png";
            _complementaryStaticDataManager = AppContainer.Container.Resolve<IComplementaryStaticDataManager>();
            // Blocks the constructor until the lists are loaded, because Init, called below, reads
            // them straight away.
            _complementaryStaticData = Task.Run(() => AppContainer.Container.Resolve<IComplementaryStaticDataManager>().GetFromUserLanguageCode()).Result;
            _naissanceList = animalNotificationList;
            // Looks up the herd by the first facility code of the last notification; an empty
            // notification list or facility list throws here.
            _troupeau = Task.Run(() => AppContainer.Container.Resolve<ITroupeauManager>().GetOne(_naissanceList.Last().FacilityList[0].SNUN_CDE)).Result;

            var boucleComplete = animalNotificationList.Last().AnimalList[0].REF_NBR;
            if (!string.IsNullOrWhiteSpace(boucleComplete))
            {
                // Takes the last four characters as the default calf name, e.g. tag "BE123456789"
                // gives "6789"; a non-blank tag shorter than four characters throws
                // ArgumentOutOfRangeException.
                _nomDuVeauLabelParDefaut = boucleComplete.Substring(boucleComplete.Length - 4);
            }

            _nombreDeVelageSelonCERISE = null;

            // Seeds the entity with the full tag, the birth notification type and the birth type;
            // the remaining properties are filled by Init and the click handlers.
            _complementaryDataEntity = new ComplementaryDataEntity()
            {
                NumeroBoucle = boucleComplete,
                TypeDeNotification = NotificationType.Naissance,
                TypeNaissance = _naissanceList.Last().TypeNaissance
            };

            _shouldScrollDown = true;

            // Init and DrawASBLImage both read _troupeau, so they must come after the herd lookup;
            // DefineLanguage is started without being awaited.
            Init();
            DefineLanguage();
            DrawASBLImage();
        }

        protected override void OnAppearing()
        {
            // When the content is shorter than the screen, nothing needs scrolling, so the scroll
            // element is hidden and the Suivant button is shown fully opaque.
            if(Container.Height< App.ScreenHeight)
            {
                Scroll.IsVisible = false;
                Suivant.IsVisible = true;
                Suivant.Opacity = 1f;
            }
            
            base.OnAppearing();
        }

        private async Task DefineLanguage()
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            // A non-blank preferred language wins over the account language; the result is
            // upper-cased so that "de" and "De" also match "DE".
            var selectedLanguage = !string.IsNullOrWhiteSpace(user.PreferedLangue) ? user.PreferedLangue.ToUpper() : user.Langue.ToUpper();
            _isLanguageDe = selectedLanguage == "DE";
        }

        private void InitVisual()
        {
            // Each label starts with its generic resource text; the pick handlers later replace it
            // with the chosen value.
            NomDuVeau.Text = AppResources.LabelNom;
            TypeDeVelage.Text = AppResources.LabelTypeDeVelage;
            NombreDeVelage.Text = AppResources.LabelNombreDeVelage;
            Race.Text = AppResources.LabelRaceCertifie;
            Poids.Text = AppResources.LabelPoids;
            TypePoids.Text = AppResources.LabelTypeDePoids;
            PerimThoracique.Text = AppResources.LabelPerimThoracique;
            Format.Text = AppResources.LabelFormat;
            Ossature.Text = AppResources.LabelOssature;
            AgeDisparition.Text = AppResources.LabelAgeDeLaDisparition;
            CauseDisparition.Text = AppResources.LabelCauseDeLaDisparition;
            InscriptionHBLB.Text = AppResources.LabelVolonteDIncriptionHB;
            Vitalite.Text = AppResources.LabelVitalite;
            Presentation.Text = AppResources.LabelPresentation;
            AptitudeABoire.Text = AppResources.LabelAptitudeABoire;
            Conformation.Text = AppResources.LabelConformation;
            VeauAuPis.Text = AppResources.LabelVeauAuPis;
            Defauts.Text = AppResources.LabelDefauts;
            Suivant.Text = AppResources.GenericSuivant;
            InscriptionHBNoLabel.Text = AppResources.BoutonNo;
            InscriptionHBYesLabel.Text = AppResources.BoutonYes;
            Origine.Text = AppResources.LabelOrigin;
            TauxIgG.Text = AppResources.LabelTauxIgg;
            Delai.Text = AppResources.LabelDelai;
            Quantite.Text = AppResources.LabelQuantite;
            Commentaire.Text = AppResources.LabelAddComment;
            Conservation.Text = AppResources.LabelConservation;

            // Conservation starts disabled whatever the birth type.
            Conservation.IsEnabled = false;
        }

        private void DrawASBLImage()
        {
            var imageList = SetImageList();
            // Adds one star-sized column per logo, so the logos share the width equally.
            for (int i = 0; i < imageList.Count; i++)
            {
                GridImage.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            for (int i = 0; i < imageList.Count; i++)
            {
                // Places logo i in column i of row 0. For example, a herd signed with AWE and
                // SPIGVA gives three equal columns: VELVALIN, then AWE, then SPIGVA.
                GridImage.Children.Add(imageList[i], i, 0);
            }
        }

        /// <summary>
        /// The VELVALIN logo is always shown first; the others follow in a fixed order, each only when
        /// the herd has signed up with that body.
        /// </summary>
        private List<Image> SetImageList()
        {
            List<Image> asblImage = new List<Image>();
            asblImage.Add(logoVelvalin);
            logoVelvalin.IsVisible = true;
            if (_troupeau.SignataireAWE)
            {
                asblImage.Add(logoAwe);
                // The flag is true inside this branch; logos for bodies the herd has not signed
                // keep their XAML visibility and are not placed in the grid.
                logoAwe.IsVisible = _troupeau.SignataireAWE;
            }

            if (_troupeau.SignataireFWA)
            {
                asblImage.Add(logoFwa);
                logoFwa.IsVisible = _troupeau.SignataireFWA;
            }

            if (_troupeau.SignataireSPIGVA)
            {
                asblImage.Add(logoSpigva);
                logoSpigva.IsVisible = _troupeau.SignataireSPIGVA;
            }

            return asblImage;
        }

        private void Init()
        {
            // Shows the fields that fit the last notification's birth type; any other birth type
            // leaves visibility as the XAML defines it.
            switch (_naissanceList.Last().TypeNaissance)
            {
                case TypeNaissance.Normale:
                    BiotequeStackPNL.IsVisible = true;
                    // Only a normal birth stores the default name in the entity; the stillborn
                    // case shows the same name in the label but leaves Nom unset.
                    _complementaryDataEntity.Nom = _nomDuVeauLabelParDefaut;
                    NomDuVeau.Text = AppResources.LabelNom + ": " + _nomDuVeauLabelParDefaut;

                    Format.IsVisible = true;
                    Ossature.IsVisible = true;
                    TypeDeVelage.IsVisible = true;
                    Poids.IsVisible = true;
                    TypePoids.IsVisible = true;
                    PerimThoracique.IsVisible = true;
                    // In all three birth types, ExtFrame is shown only for herds signed with AWE.
                    if (_troupeau.SignataireAWE)
                    {
                        ExtFrame.IsVisible = true; ;
                    }
                    ColostrumStack.IsVisible = true;
                    break;
                case TypeNaissance.Avortee:
                    notNormalStackPNL.IsVisible = true;
                    // An aborted birth has no calf name, so the name row is hidden.
                    NomDuVeau.IsVisible = false;
                    if (_troupeau.SignataireAWE)
                    {
                        ExtFrame.IsVisible = true;
                    }
                    break;
                case TypeNaissance.Mortinee:
                    notNormalStackPNL.IsVisible = true;
                    NomDuVeau.IsVisible = true;
                    NomDuVeau.Text = AppResources.LabelNom + ": " + _nomDuVeauLabelParDefaut;
                    if (_troupeau.SignataireAWE)
                    {
                        ExtFrame.IsVisible = true;
                    }
                    TypeDeVelage.IsVisible = true;
                    BiotequeStackPNL.IsVisible = true;
                    // A stillborn calf keeps the calving type, the biological panel and the
                    // presentation fields, but hides the fields that describe a live calf.
                    Vitalite.IsVisible = false;
                    AptitudeABoire.IsVisible = false;
                    Conformation.IsVisible = false;
                    PerimThoracique.IsVisible = false;
                    VeauAuPis.IsVisible = false;
                    Defauts.IsVisible = false;
                    Presentation.IsVisible = true;
                    break;
                default:
                    break;
            }

            DefaultSelectedList = new List<string>();
            // This runs for every birth type, including the default case.
            DefaultList = this.GetLocalizedTextList(_complementaryStaticData.DefautList).ToList();
        }

        private void hiddeFieldForRALVATECApplication()
        {
            // Hides the name, calving, weight, format and bone-structure fields and the three
            // panels, undoing what Init showed for these elements; the other pick fields keep
            // their visibility.
            NomDuVeau.IsVisible = false;
            TypeDeVelage.IsVisible = false;
            NombreDeVelage.IsVisible = false;
            Poids.IsVisible = false;
            TypePoids.IsVisible = false;
            Format.IsVisible = false;
            Ossature.IsVisible = false;

            notNormalStackPNL.IsVisible = false;
            BiotequeStackPNL.IsVisible = false;
            ColostrumStack.IsVisible = false;
        }

        private async void TypeDeVelage_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // The localized texts become the sheet buttons; no destructive button is passed.
                string[] velageList = this.GetLocalizedTextList(_complementaryStaticData.VelageList);
                string velageAnswer = await DisplayActionSheet(AppResources.LabelTypeDeVelage, AppResources.GenericCancel, null, velageList);

                // A null or blank answer or the cancel label leaves the label and the entity
                // unchanged.
                if (!string.IsNullOrWhiteSpace(velageAnswer) && velageAnswer != AppResources.GenericCancel)
                {
                    TypeDeVelage.Text = velageAnswer;
                    GreyItOUt(TypeDeVelage);
                    // The chosen text is passed with the same list it came from to
                    // LocalizedTextToKey, and the result is what the entity keeps.
                    _complementaryDataEntity.TypeVelage = this.LocalizedTextToKey(_complementaryStaticData.VelageList, velageAnswer);
                }
            }
            catch (Exception ex)
            {
                // This is the only handler here that catches exceptions; it reports them through
                // the App Center service and leaves the page as it was.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void Format_Clicked(object sender, System.EventArgs e)
        {
            // Follows the same pick, check and store steps as TypeDeVelage_Clicked, but without
            // the exception handler.
            string[] formatLaitierList = this.GetLocalizedTextList(_complementaryStaticData.FormatLaitierList);
            string formatLaitierAnswer = await DisplayActionSheet(AppResources.LabelFormat, AppResources.GenericCancel, null, formatLaitierList);

            if (!string.IsNullOrWhiteSpace(formatLaitierAnswer) && formatLaitierAnswer != AppResources.GenericCancel)
            {
                Format.Text = formatLaitierAnswer;
                GreyItOUt(Format);
                // The key is looked up in FormatLaitierList, the same list the sheet was built
                // from, so text and key stay paired.
                _complementaryDataEntity.Format = this.LocalizedTextToKey(_complementaryStaticData.FormatLaitierList, formatLaitierAnswer);
            }
        }

        private async void Ossature_Clicked(object sender, System.EventArgs e)
        {
            // Same pattern as Format_Clicked, storing into Ossature.
            string[] ossatureList = this.GetLocalizedTextList(_complementaryStaticData.OssatureList);
            string ossatureAnswer = await DisplayActionSheet(AppResources.LabelOssature, AppResources.GenericCancel, null, ossatureList);

            if (!string.IsNullOrWhiteSpace(ossatureAnswer) && ossatureAnswer != AppResources.GenericCancel)
            {
                Ossature.Text = ossatureAnswer;
                GreyItOUt(Ossature);
                _complementaryDataEntity.Ossature = this.LocalizedTextToKey(_complementaryStaticData.OssatureList, ossatureAnswer);
            }
        }

        private async void Race_Clicked(object sender, System.EventArgs e)
        {
            // Despite their names, these variables hold the race choices from RaceList. The sheet
            // title uses LabelRace, while the field itself shows LabelRaceCertifie until a pick is
            // made.
            string[] ossatureList = this.GetLocalizedTextList(_complementaryStaticData.RaceList);
            string ossatureAnswer = await DisplayActionSheet(AppResources.LabelRace, AppResources.GenericCancel, null, ossatureList);

            if (!string.IsNullOrWhiteSpace(ossatureAnswer) && ossatureAnswer != AppResources.GenericCancel)
            {
                Race.Text = ossatureAnswer;
                GreyItOUt(Race);
                // Stores the race key; the label keeps the localized text.
                _complementaryDataEntity.Race = this.LocalizedTextToKey(_complementaryStaticData.RaceList, ossatureAnswer);
            }
        }

        private async void Vitalite_Clicked(object sender, System.EventArgs e)
        {
            // Builds the sheet from VitaliteList; in the stillborn case this field is hidden, so
            // the entity's Vitalite stays unset.
            string[] vitaliteList = this.GetLocalizedTextList(_complementaryStaticData.VitaliteList);
            string vitaliteAnswer = await DisplayActionSheet(AppResources.LabelVitalite, AppResources.GenericCancel, null, vitaliteList);

            if (!string.IsNullOrWhiteSpace(vitaliteAnswer) && vitaliteAnswer != AppResources.GenericCancel)
            {
                Vitalite.Text = vitaliteAnswer;
                GreyItOUt(Vitalite);
                _complementaryDataEntity.Vitalite = this.LocalizedTextToKey(_complementaryStaticData.VitaliteList, vitaliteAnswer);
            }
        }

        private async void Presentation_Clicked(object sender, System.EventArgs e)
        {
            // Presentation stays visible for stillborn calves, so this handler can fill the entity
            // in that case too.
            string[] presentationList = this.GetLocalizedTextList(_complementaryStaticData.PresentationList);
            string presentationAnswer = await DisplayActionSheet(AppResources.LabelPresentation, AppResources.GenericCancel, null, presentationList);

            if (!string.IsNullOrWhiteSpace(presentationAnswer) && presentationAnswer != AppResources.GenericCancel)
            {
                Presentation.Text = presentationAnswer;
                GreyItOUt(Presentation);
                _complementaryDataEntity.Presentation = this.LocalizedTextToKey(_complementaryStaticData.PresentationList, presentationAnswer);
            }
        }

        private async void AptitudeABoire_Clicked(object sender, System.EventArgs e)
        {
            // The list property is AptitudeBoireList, while the entity property is AptitudeABoire.
            string[] aptitudeABoireList = this.GetLocalizedTextList(_complementaryStaticData.AptitudeBoireList);
            string aptitudeABoireAnswer = await DisplayActionSheet(AppResources.LabelAptitudeABoire, AppResources.GenericCancel, null, aptitudeABoireList);

            if (!string.IsNullOrWhiteSpace(aptitudeABoireAnswer) && aptitudeABoireAnswer != AppResources.GenericCancel)
            {
                AptitudeABoire.Text = aptitudeABoireAnswer;
                GreyItOUt(AptitudeABoire);
                _complementaryDataEntity.AptitudeABoire = this.LocalizedTextToKey(_complementaryStaticData.AptitudeBoireList, aptitudeABoireAnswer);
            }
        }

        private async void Conformation_Clicked(object sender, System.EventArgs e)
        {
            // Conformation choices come from ConformationViandeList, and the key is looked up in
            // that same list.
            string[] conformationList = this.GetLocalizedTextList(_complementaryStaticData.ConformationViandeList);
            string conformationAnswer = await DisplayActionSheet(AppResources.LabelConformation, AppResources.GenericCancel, null, conformationList);

            if (!string.IsNullOrWhiteSpace(conformationAnswer) && conformationAnswer != AppResources.GenericCancel)
            {
                Conformation.Text = conformationAnswer;
                GreyItOUt(Conformation);
                _complementaryDataEntity.Conformation = this.LocalizedTextToKey(_complementaryStaticData.ConformationViandeList, conformationAnswer);
            }
        }

        private async void VeauAuPis_Clicked(object sender, System.EventArgs e)
        {
            // Choices come from VeauxPisList, and the result is stored in the entity's VeauPis
            // property.
            string[] veauPisList = this.GetLocalizedTextList(_complementaryStaticData.VeauxPisList);
            string veauAuPisAnswer = await DisplayActionSheet(AppResources.LabelVeauAuPis, AppResources.GenericCancel, null, veauPisList);

            if (!string.IsNullOrWhiteSpace(veauAuPisAnswer) && veauAuPisAnswer != AppResources.GenericCancel)
            {
                VeauAuPis.Text = veauAuPisAnswer;
                GreyItOUt(VeauAuPis);
                // As in the other handlers, a later pick overwrites the earlier key.
                _complementaryDataEntity.VeauPis = this.LocalizedTextToKey(_complementaryStaticData.VeauxPisList, veauAuPisAnswer);
            }
        }
    }
}
