/*
 * Shows a read-only summary of a retag request and submits it when the user confirms. Init copies
 * fields from the RetagEntity into the page's labels, looks up the billing account whose Id
 * matches the entity, and adds one coloured row per tag. For type "2" the user must open the
 * conditions popup and accept; closing the popup writes that choice into the shared RetagData,
 * which FinishClick checks before saving locally and pushing when a connection is available. Every
 * path through FinishClick that does not throw ends by returning to the root page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Autofac;

using Plugin.Connectivity;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;

using SyneRex.CoreShared.DependencyInjection;

using Melreza.Core.BU;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Views.Pages.Retag.Control;
using Melreza.Core.Models;




namespace Melreza.Core.Views.Pages.Retag
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetagStepThreeConfirmation : ContentPage
    {

        /// <summary>
        /// Accounts whose Id, as a string, equals RetagData.CoordoneFacturation; only the first
        /// one's Label is shown.
        /// </summary>
        public List<ATAccount> FacturationList { get; set; }


        /// <summary>
        /// Champ RetagData
        /// </summary>
        RetagEntity RetagData;

        /// <summary>
        /// Alternation flag for row shading in showBoucleNumAndType. It starts false, so the first
        /// row drawn gets the lighter shade.
        /// </summary>
        private bool listColorTri;

        private IRetagManager _retagManager;

        IUserFacturationListManager _facturationManager;

        /// <summary>
        /// InitializeComponent must run first because Init writes to the XAML-named controls. Init
        /// must run before the type check, since that check reads RetagData, which Init assigns.
        /// </summary>
        public RetagStepThreeConfirmation(RetagEntity Retag)
        {
            InitializeComponent();
            _retagManager = AppContainer.Container.Resolve<IRetagManager>();
            Icon = "cartboucle.png";
            Init(Retag);
            // The conditions button is shown only for type "2", the one case FinishClick blocks
            // until conditions are accepted.
            if(RetagData.type_retag == "2")
            {
                RetagConditionButton.IsVisible = true;
            }
        }

        /// <summary>
        /// Init method
        /// </summary>
        /// <param name="Retag">Retag passé en param</param>
        void Init(RetagEntity Retag)
        {
            RetagData = Retag;
            RoleRetagRetag.Text = get_lisible_operator_role(RetagData.RoleOperateur);
            troupeauNumberRetag.Text = RetagData.NumeroTroupeau;
            _facturationManager = AppContainer.Container.Resolve<IUserFacturationListManager>();
            // Loads every billing account and keeps those matching the entity's billing
            // coordinate. The next line expects at least one match.
            FacturationList = Task.Run(() => { return _facturationManager.GetAllFacturationList(); }).Result.Where((ATAccount d) => d.Id.ToString() == RetagData.CoordoneFacturation).ToList();
            FacturationRetag.Text = FacturationList[0].Label;
            // Cleared first so that a type_retag other than "1" or "2" leaves the delivery label
            // empty.
            TypeEnvoi.Text = "";
            if (RetagData.type_retag == "1")
            {
                TypeRetag.Text = AppResources.RetagLabelOneLost;
                TypeEnvoi.Text = AppResources.RetagTypeEnvoiPostale;
            }
            else if (RetagData.type_retag == "2")
            {
                TypeRetag.Text = AppResources.RetagLabelTwoLost;
                TypeEnvoi.Text = AppResources.RetagTypeEnvoiMons;
            }
            TitleLabel.Text = $"{AppResources.RetagLabeltitle} - {AppResources.LabelResume}";
            RoleRetagLabel.Text = AppResources.RetagLabelOperatorRole;
            troupeauNumberRetagLabel.Text = AppResources.LabelNumeroDeTroupeau;
            FacturationRetagLabel.Text = AppResources.RetagLabelFacturation;
            TypeRetagLabel.Text = AppResources.RetagLabelTypeRetag;
            NumberAndTypeRetagLabel.Text = AppResources.RetagLabelNumAndTypeBoucle;

            RetagFinish.Text = AppResources.RetagLabelConfirm;
            RetagConditionButton.Text = AppResources.RetagButtonLabelStepThreeConditions;

            TypeEnvoiLabel.Text = AppResources.RetagTypeEnvoiLabel;

            // Red marks conditions not yet accepted; WarningRetagPopup switches this to green once
            // they are accepted.
            RetagConditionButton.BorderColor = Theme.Red;
            RetagConditionButton.TextColor = Theme.Red;
            // SetDynamicResource ties the background to the "PageBackgroundColor" resource key, so
            // the button follows later changes to that resource instead of taking a fixed colour.
            RetagFinish.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            RetagFinish.TextColor = Color.White;

            showBoucleNumAndType();


        }

        /// <summary>
        /// Click event onFinishButton click, prépare le Retag pour envoi:
        /// Vérifie l'acceptation des conditions en cas de perte des deux boucles. Adapte les message error aux user.
        /// Enclenche la sauvegarde sur le mobile puis l'envoi de la data si connexion internet disponible.
        /// </summary>
        async void FinishClick(object sender, EventArgs evt)
        {
            // For type "2" with conditions not accepted, an alert is shown and the method returns
            // before the button is disabled. The user can then accept the conditions and tap
            // again.
            try
            {

                if (RetagData.type_retag == "2" && !RetagData.ConditionTwoBoucleAccepted)
                {
                    UserDialogs.Instance.Alert(AppResources.AlertRetagConditionNotAccepted);
                    return;
                }
                // Disabled before the awaits so a second tap cannot start another save while this
                // one is running.
                RetagFinish.IsEnabled = false;

                UserDialogs.Instance.Toast(AppResources.LabelEnvoiEnCours, TimeSpan.FromSeconds(5));
                // On save en local   
                var saveSucces = await _retagManager.InsertOrUpdate(RetagData);

                //Si la save a réussi on attend la réponse pour envoyer les data,
                // Sinon redirection vers home avec message error.
                if (saveSucces)
                {

                    // A local save is pushed right away only when online. Offline, the user is
                    // told the retag was saved, and the page still returns to the root.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // On lance la synchro des data
                        await _retagManager.Push();
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        UserDialogs.Instance.Alert(AppResources.AlertRetagNoConnectionRetagsave);
                        await Navigation.PopToRootAsync();
                    }
                }
                else
                {
                    UserDialogs.Instance.Alert(AppResources.AlertRetagNoConnectionSentError);
                    await Navigation.PopToRootAsync();
                }

            }
            catch (Exception)
            {
                // Any exception from saving, pushing or navigating ends here, and the page stays
                // open.
                UserDialogs.Instance.Alert("✘ Une Erreur c'est produite.");
            }
        }

        async void ConditionClick(object sender, EventArgs evt)
        {
            await WarningRetagPopup();
        }

        public async Task WarningRetagPopup()
        {
            WarningretagPopup popup = new WarningretagPopup();
            // The popup's result is read when it disappears, not when PushAsync completes, so
            // RetagData and the button colours change only after the popup closes. Closing it
            // without accepting sets the flag back to false.
            popup.Disappearing += (sender, e) =>
            {
                RetagData.ConditionTwoBoucleAccepted = popup.accepted;
                if (RetagData.ConditionTwoBoucleAccepted)
                {
                    RetagConditionButton.BorderColor = Theme.Green;
                    RetagConditionButton.TextColor = Theme.Green;
                }
                else
                {
                    RetagConditionButton.BorderColor = Theme.Red;
                    RetagConditionButton.TextColor = Theme.Red;
                }
            };
            await PopupNavigation.Instance.PushAsync(popup);
        }


        /// <summary>
        /// Method de construction du resume des bouche à fin d'affichage numérique et textuel les boucles ajouté par l'utilisateur
        /// </summary>
        void showBoucleNumAndType()
        {
            // Only tags with both a number and a type produce a row, and skipped tags do not flip
            // the alternation. Alternate rows get the darker shade (codes 1 and 2) and the others
            // the lighter one (0 and 3). Yellow marks CERISE tags for type "2" and ELEC_CERISE
            // tags for other types. Example for type "2": row 1 is CERISE, giving 3 (light
            // yellow); row 2 is ELEC_CERISE, giving 1 (light gray).
            foreach (RetagBoucle b in RetagData.Boucle)
            {
                if (b.NumeroBoucle != null && b.TypeBoucle != null)
                {
                    if (listColorTri)
                    {
                        if (RetagData.type_retag == "2" && b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_CERISE")
                        {
                            XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, 2);
                        }
                        else if (RetagData.type_retag == "2" && b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        {
                            XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, 1);
                        }
                        else if (b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        {
                            XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, 2);
                        }
                        else
                        {
                            XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, 1);
                        }
                        listColorTri = false;
                    }
                    else
                    {
                        if (RetagData.type_retag == "2" && b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_CERISE")
                        {
                            XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, 3);
                        }
                        else if (RetagData.type_retag == "2" && b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        {
                            XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, 0);
                        }
                        else if (b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE")
                        {
                            XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, 3);
                        }
                        else
                        {
                            XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, 0);
                        }
                        listColorTri = true;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the stored role code to display text. Only "FARM" has a localized label; any other
        /// value, including null, shows "?".
        /// </summary>
        string get_lisible_operator_role(string role)
        {
            string roleL = "";
            if (role == "FARM")
            {
                roleL = AppResources.PickUserType0;
            }
            else
            {
                roleL = "?";
            }
            return roleL;
        }

        /// <summary>
        /// Builds one horizontal row with the tag number on the left and the type label on the
        /// right, then appends it to BoucleContainer. Rows therefore appear in the order of the
        /// calls.
        /// </summary>
        void XAML_grid_constructor(string numBoucle, string boucleChoice, int color = 0)
        {
            StackLayout boucleCell = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
            };

            // 0 gives the main background, 1 light gray, 2 dark yellow and 3 light yellow; any
            // other value falls back to the main background.
            switch (color)
            {
                case 0:
                    boucleCell.BackgroundColor = Theme.MainBgColor;
                    break;

                case 1:
                    boucleCell.BackgroundColor = Theme.LightGray;
                    break;

                case 2:
                    boucleCell.BackgroundColor = Theme.DarkYellow;
                    break;

                case 3:
                    boucleCell.BackgroundColor = Theme.LightYellow;
                    break;
                default:
                    boucleCell.BackgroundColor = Theme.MainBgColor;
                    break;
            }

            Label numBoucleLabel = new Label
            {
                Text = numBoucle,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 16
            };

            Label typeBoucleLabel = new Label
            {
                Text = boucleChoice.ToString(),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16
            };

            boucleCell.Children.Add(numBoucleLabel);
            boucleCell.Children.Add(typeBoucleLabel);
            this.BoucleContainer.Children.Add(boucleCell);
        }
    }
}
