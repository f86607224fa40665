/*
 * Shows a read-only summary of the retag request given to the constructor: operator role, herd
 * number, billing label, retag type, operation id, and one row per tag. INIT fills the named XAML
 * labels, reading billing entries from a manager resolved through the Autofac container. It then
 * calls showBoucleNumAndType, which walks the tags, picks a background code using the listColorTri
 * alternation flag, and has XAML_grid_constructor build and append each row. The force-push button
 * sends work through a separately resolved IRetagManager and passes nothing from this page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Retag
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Summary : ContentPage
    {
        /// <summary>
        /// Set once by the constructor; every label and tag row on the page is read from it.
        /// </summary>
        private RetagEntity RetagCommand;
        /// <summary>
        /// Alternation flag: while false, the next drawn tag gets a plain color (0 or 3), and while
        /// true a shaded one (1 or 2). Only drawn rows flip it, so skipped tags leave the
        /// alternation intact.
        /// </summary>
        private Boolean listColorTri = false;
        private IUserFacturationListManager _facturationManager;

        /// <summary>
        /// Billing entries whose Id, as text, equals the command's CoordoneFacturation; filled in
        /// INIT.
        /// </summary>
        public List<ATAccount> FacturationList { get; set; }

        public Summary(RetagEntity RetagList)
        {
            // Must come first, because INIT writes to named elements that InitializeComponent
            // creates.
            InitializeComponent();

            this.RetagCommand = RetagList;

            this.INIT();
        }

        private void INIT()
        {
            // Any role other than "FARM" is shown as "?".
            this.RoleRetagRetag.Text = this.get_lisible_operator_role(RetagCommand.RoleOperateur);
            this.troupeauNumberRetag.Text = RetagCommand.NumeroTroupeau;
            _facturationManager = AppContainer.Container.Resolve<IUserFacturationListManager>();
            // Waits on the calling thread for the full list, then keeps entries whose Id string
            // equals CoordoneFacturation exactly, so an id written in another format matches
            // nothing.
            this.FacturationList = Task.Run(() => _facturationManager.GetAllFacturationList()).Result.Where(d => d.Id.ToString() == RetagCommand.CoordoneFacturation).ToList();
            // Only the first match's label is shown; with no match the label keeps its XAML text.
            if (this.FacturationList.Count > 0) this.FacturationRetag.Text = this.FacturationList[0].Label;
            // Only "1" and "2" set the text; any other type code leaves TypeRetag as defined in
            // XAML.
            if (RetagCommand.type_retag == "1") { TypeRetag.Text = AppResources.RetagLabelOneLost; }
            else if (RetagCommand.type_retag == "2") { TypeRetag.Text =AppResources.RetagLabelTwoLost; }
            TitleLabel.Text = AppResources.LabelResume;
            RoleRetagLabel.Text = AppResources.RetagLabelOperatorRole;
            troupeauNumberRetagLabel.Text = AppResources.LabelNumeroDeTroupeau;
            FacturationRetagLabel.Text = AppResources.RetagLabelFacturation;
            TypeRetagLabel.Text = AppResources.RetagLabelTypeRetag;
            NumberAndTypeRetagLabel.Text = AppResources.RetagLabelNumAndTypeBoucle;
            OperationIdLabel.Text = AppResources.LabelNumeroOperation;
            OperationId.Text = RetagCommand.NotificationId;

            // Rows are appended after the header labels are set, in the order of
            // RetagCommand.Boucle.
            showBoucleNumAndType();
        }


        /// <summary>
        /// Push goes through the resolved manager and takes no data from this page.
        /// </summary>
        private async void ForcePushBtn_Clicked(object sender, EventArgs evt)
        {
            IRetagManager retagManager = AppContainer.Container.Resolve<IRetagManager>();
            await retagManager.Push();
        }

        private void showBoucleNumAndType()
        {
            // Tags with a null number or a null type are skipped and draw no row.
            foreach (RetagBoucle b in RetagCommand.Boucle)
            {
                if(b.NumeroBoucle != null && b.TypeBoucle != null)
                {
                    // Type "2" with the plain cerise code, or the electronic cerise code under any
                    // other type, uses the yellow pair (2 shaded, 3 plain); everything else uses
                    // gray and main (1, 0). Example: three drawn tags under type "1", the second
                    // electronic cerise, give codes 0, 2, 0.
                    if (listColorTri)
                    {
                        if (RetagCommand.type_retag == "2" && b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_CERISE") XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, color: 2);
                        else if (RetagCommand.type_retag == "2" && b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE") XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, color: 1);
                        else if (b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE") XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, color: 2);
                        else XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, color: 1);
                        this.listColorTri = false;
                    }
                    else
                    {
                        if (RetagCommand.type_retag == "2" && b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_CERISE") XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, color: 3);
                        else if (RetagCommand.type_retag == "2" && b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE") XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, color: 0);
                        else if (b.TypeBoucle.Code == "BOUCLE_RETAG_MELREZA_ELEC_CERISE") XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, color: 3);
                        else XAML_grid_constructor(b.NumeroBoucle, b.TypeBoucle.Label, color: 0);
                        this.listColorTri = true;
                    }
                }
            }
        }

        private string get_lisible_operator_role(string role)
        {
            // The empty start value is replaced on both branches.
            string result = "";

            if (role == "FARM") result = AppResources.PickUserType0;
            else result = "?";

            return result;
        }

        private void XAML_grid_constructor(string numBoucle, string boucleChoice, int color = 0)
        {

            // Create new stackLayout
            var stackLayout = new StackLayout();
            stackLayout.Orientation = StackOrientation.Horizontal;
            stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            stackLayout.Padding = 10;

            // Codes outside 0 to 3 fall back to the main background, like 0.
            switch (color)
            {
                case 0:
                    stackLayout.BackgroundColor = Theme.MainBgColor;
                    break;
                case 1:
                    stackLayout.BackgroundColor = Theme.LightGray;
                    break;
                case 2:
                    stackLayout.BackgroundColor = Theme.DarkYellow;
                    break;
                case 3:
                    stackLayout.BackgroundColor = Theme.LightYellow;
                    break;
                default:
                    stackLayout.BackgroundColor = Theme.MainBgColor;
                    break;
            }

            // Create new label 1
            var labelNum = new Label();
            labelNum.Text = numBoucle;
            labelNum.HorizontalOptions = LayoutOptions.FillAndExpand;
            labelNum.VerticalOptions = LayoutOptions.CenterAndExpand;
            labelNum.HorizontalTextAlignment = TextAlignment.Start;
            labelNum.FontSize = 16;

            // Create new label 2
            var labelType = new Label();
            labelType.Text = boucleChoice.ToString();
            // The number label fills from the left while the type label is pushed to the row's
            // right end.
            labelType.HorizontalOptions = LayoutOptions.EndAndExpand;
            labelType.VerticalOptions = LayoutOptions.CenterAndExpand;
            labelType.HorizontalTextAlignment = TextAlignment.Center;
            labelType.FontSize = 16;

            // Add label 1 and 2 to child in stackLayout
            stackLayout.Children.Add(labelNum);
            stackLayout.Children.Add(labelType);

            // Add the stackLayout in the container
            this.BoucleContainer.Children.Add(stackLayout);
        }
    }
}
