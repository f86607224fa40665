/*
 * Shows the details of one MelrezaEntity on a page, either from an entity passed in or by fetching
 * it through IMelrezaManager from an id. Both constructors build the XAML, set the title icon and
 * title, then call Initialize to fill the value labels and InitVisual to fill the caption labels
 * from AppResources. Initialize reveals optional sections only when their data is present, and the
 * QR button pushes a Qr page for the same entity.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Melreza.Core.Views.Pages.Sortie;
using Melreza.Core.Localisation;

namespace Melreza.Core.Views.Pages.Melreza
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MelrezaDetails : ContentPage
	{
		/// <summary>
		/// Set by either constructor before Initialize runs; every display method reads it.
		/// </summary>
		private MelrezaEntity _melreza;
		/// <summary>
		/// Only the id constructor assigns this; the entity constructor leaves it unset.
		/// </summary>
		private IMelrezaManager _melrezaManager;

        public MelrezaDetails(MelrezaEntity melreza)
		{
			InitializeComponent();

			NavigationPage.SetTitleIcon(this, "melreza_blanc.png");
			_melreza = melreza;

			Title = _melreza.Id;

			Initialize();
			InitVisual();
        }

        public MelrezaDetails(string id)
        {
            InitializeComponent();

            NavigationPage.SetTitleIcon(this, "melreza_blanc.png");

            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();
            // Runs Get on the thread pool and blocks the constructor until it returns, so _melreza
            // is set before Title and Initialize read it.
            _melreza = Task.Run(() => _melrezaManager.Get(id)).Result;
            Title = _melreza.Id;

            Initialize();
            InitVisual();
        }

        void InitVisual()
        {
            RenderQr.Text = AppResources.LabelRenderQR;
            NumeroDeBoucleTitle.Text = AppResources.LabelNumeroDeBoucle;
            DateDeNaissanceTitle.Text = AppResources.LabelDateNaissance;
            NumeroDeTroupeauTitle.Text = AppResources.LabelNumeroDeTroupeau;
            NumeroDeBoucleMereTitle.Text = AppResources.LabelNumeroDeLaMere;
            RobeTitle.Text = AppResources.LabelRobe;
            SexeTitle.Text = AppResources.LabelSexe;
            TypeRacialTitle.Text = AppResources.LabelRace;
            StatusIBRTitle.Text = AppResources.LabelStatusIBR;
            StatusBVDTitle.Text = AppResources.LabelStatusBVD;
            PassportVersionTitle.Text = AppResources.LabelNumeroDeVersionDePasseport;
            DateDernierVelageTitle.Text = AppResources.LabelDateDernierVelage;
            StatusMouvementTitle.Text = AppResources.LabelEnMouvement;
            LotTitle.Text = AppResources.LabelLot;
        }

		/// <summary>
		/// Any exception in the try block is caught and ignored, so every label after the failing
		/// step keeps its XAML value.
		/// </summary>
		void Initialize()
		{
			try
			{
				NumeroDeBoucle.Text = _melreza.Id;
				// MMMM writes the full month name in the current culture, and GetAge's text is
				// appended after a space.
				DateDeNaissance.Text = _melreza.DateNaissance.ToString("dd-MMMM-yyyy") + " " + _melreza.GetAge();
				NumeroDeTroupeau.Text = _melreza.NumeroDeTroupeau;
				NumeroDeBoucleMere.Text = _melreza.NumeroBoucleMere;
				Robe.Text = _melreza.ComprehensiveRobe();
				Sexe.Text = _melreza.ComprehensiveSexe();
				TypeRacial.Text = _melreza.ComprehensiveTypeRacial();

                // When Status is null the IBR and BVD labels are left as they are.
                if(_melreza.Status != null)
                {
                    StatusIBR.Text = _melreza.Status.IBR;
                    StatusBVD.Text = _melreza.Status.BVD;
                }

                // Only the exact code "FEM" takes this branch, which also reveals the
                // DateDernierVelage row; otherwise that row stays as the XAML sets it.
                if (_melreza.Sexe == "FEM")
				{
					Sexe.TextColor = Color.HotPink;
					DateDernierVelageStackPanel.IsVisible = true;
					DateDernierVelage.Text = _melreza.ComprehensiveDerniereDateDeVelage();
				}
				else
				{
					Sexe.TextColor = Color.CadetBlue;
				}

                // An empty Guid means no Sortie is linked; any other value shows the movement row
                // with fixed text.
                if (_melreza.Sortie != System.Guid.Empty)
				{
					MouvementInformationStackPanel.IsVisible = true;
					StatusMouvement.Text = "En mouvement";
				}

                if (_melreza.Lot != Guid.Empty)
                {
                    LotStackPanel.IsVisible = true;
                    // Resolves ILotManager and blocks until Get returns the lot, then shows its
                    // Nom.
                    Lot.Text = Task.Run(() => AppContainer.Container.Resolve<ILotManager>().Get(_melreza.Lot)).Result.Nom;
                }

                // The BVD colour follows IsBlocked even when Status was null and the BVD text was
                // never set.
                if (_melreza.IsBlocked())
                {
                    StatusBVD.TextColor = Color.Red;
                }
                else
                {
                    StatusBVD.TextColor = Color.DarkSeaGreen;
                }

                PassportVersion.Text = _melreza.NumeroVersionPasseport.ToString();
            }
			catch (Exception)
            {
            }
		}

        private void RenderQr_Clicked(object sender, EventArgs e)
        {
            // Passes the same entity instance to the Qr page.
            Navigation.PushAsync(new Qr(_melreza));
        }

        private Task<LotEntity> GetLot()
        {
            return AppContainer.Container.Resolve<ILotManager>().Get(_melreza.Lot);
        }
	}
}
