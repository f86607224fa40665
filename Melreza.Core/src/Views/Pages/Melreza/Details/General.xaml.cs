/*
 * Shows the details of one MelrezaEntity on a Xamarin.Forms page. Both constructors load the XAML,
 * set the title labels from AppResources and resolve IMelrezaManager from the Autofac container
 * before calling Initialize. Initialize reloads the entity by Id, trying GetOne first and falling
 * back to DownloadOne, then writes its fields into the value labels. The calving, movement, lot
 * and race sections start hidden and are revealed only when the entity's data calls for them.
 */
using System;
using System.Threading.Tasks;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Helpers;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Melreza.Details
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class General : ContentPage
	{
		/// <summary>
		/// Starts as the entity passed in or loaded by id. Initialize replaces it with the copy it
		/// reloads, so the labels are filled from that copy.
		/// </summary>
		private MelrezaEntity _melreza;
		private IMelrezaManager _melrezaManager;

        public General(MelrezaEntity melreza)
		{
			InitializeComponent();
            // InitVisual must follow InitializeComponent, because the title labels it fills only
            // exist once the XAML has loaded.
            InitVisual();

            NavigationPage.SetTitleIcon(this, "melreza_blanc.png");
            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();
           
            _melreza = melreza;
            Title = "Détails";
            if (melreza.Sexe == "MAL")
                Icon = "cowsmall.png";
            else
                Icon = "bullsmall.png";

            // Initialize is async void, so the constructor returns before the value labels are
            // filled; they update after its awaits complete.
            Initialize();
        }
         
        public General(string id)
        {
            InitializeComponent();
            InitVisual();  

            NavigationPage.SetTitleIcon(this, "melreza_blanc.png");
            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

            // Blocks until Get returns, because Title and Initialize both need the entity's Id
            // straight away.
            _melreza = Task.Run(() => _melrezaManager.Get(id)).Result;
            Title = _melreza.Id;

            Initialize();
        }

        private void InitVisual()
        {
            NumeroDeBoucleTitle.Text = AppResources.LabelNumeroDeBoucle;
            DateDeNaissanceTitle.Text = AppResources.LabelDateNaissance;
            NumeroDeTroupeauTitle.Text = AppResources.LabelNumeroDeTroupeau;
            NumeroDeBoucleMereTitle.Text = AppResources.LabelNumeroDeLaMere;
            RobeTitle.Text = AppResources.LabelRobe;
            SexeTitle.Text = AppResources.LabelSexe;
            TypeRacialTitle.Text = AppResources.LabelRace;
            PassportVersionTitle.Text = AppResources.LabelNumeroDeVersionDePasseport;
            DateDernierVelageTitle.Text = AppResources.LabelDateDernierVelage;
            StatusMouvementTitle.Text = AppResources.LabelStatusMouvement;
            LotTitle.Text = AppResources.LabelLot;

            #region Visual Elements beta
            RaceTitle.Text = AppResources.LabelRaceCertifie;
            VeauDernierVelageTitle.Text = AppResources.LabelVeau;
            #endregion
        }

        private async void Initialize()
        {
            try
            {
                // DownloadOne runs only when GetOne yields null, and it is passed the herd number
                // held by the entity that is about to be replaced.
                var melreza = await _melrezaManager.GetOne(_melreza.Id);

                if (melreza == null)
                    melreza = await _melrezaManager.DownloadOne(_melreza.Id, _melreza.NumeroDeTroupeau);

                _melreza = melreza;

                NumeroDeBoucle.Text = _melreza.Id;
                // The "dd MMMM yyyy" format with the current culture gives, for example, "05 March
                // 2020", followed by a space and the text from GetAge.
                DateDeNaissance.Text = _melreza.DateNaissance.ToString("dd MMMM yyyy") + " " + _melreza.GetAge();
                NumeroDeTroupeau.Text = _melreza.NumeroDeTroupeau;
                NumeroDeBoucleMere.Text = _melreza.NumeroBoucleMere;  
                Robe.Text = _melreza.Robe != null ? _melreza.ComprehensiveRobe() : null;
                Sexe.Text = _melreza.ComprehensiveSexe();
                Race.Text = _melreza.CodeRace != null ? _melreza.ComprehensiveRace() : null;
                // RaceTitleStack stays hidden unless a race text was produced.
                if (!string.IsNullOrEmpty(Race.Text))
                    RaceTitleStack.IsVisible = true;
                
                TypeRacial.Text = _melreza.ComprehensiveTypeRacial();

                // Only the "FEM" branch shows the last-calving section. The calf label is set only
                // when LastVelageMelrezaConcerned has non-whitespace text.
                if (_melreza.Sexe == "FEM")
                {
                    Sexe.TextColor = Color.HotPink;
                    DateDernierVelageStackPanel.IsVisible = true;
                    DateDernierVelage.Text = _melreza.ComprehensiveDerniereDateDeVelage();

                    if (!string.IsNullOrWhiteSpace(_melreza.LastVelageMelrezaConcerned))
                        VeauDernierVelage.Text = _melreza.LastVelageMelrezaConcerned;
                }
                else
                    Sexe.TextColor = Color.CadetBlue;

                // A non-empty Sortie Guid marks the entity as in movement and reveals the movement
                // panel.
                if(_melreza.Sortie != Guid.Empty)
                {
                    MouvementInformationStackPanel.IsVisible = true;
                    StatusMouvement.Text = AppResources.LabelEnMouvement;
                }

                if(_melreza.Lot != Guid.Empty )
                {
                    LotStackPanel.IsVisible = true;
                    // Blocks on the lot manager's Get and shows the Nom of the lot it returns.
                    Lot.Text = Task.Run(() => AppContainer.Container.Resolve<ILotManager>().Get(_melreza.Lot)).Result.Nom;
                }
                PassportVersion.Text = _melreza.NumeroVersionPasseport.ToString();

            }
            catch (Exception)
            {
                
            }
        }
    }
}
