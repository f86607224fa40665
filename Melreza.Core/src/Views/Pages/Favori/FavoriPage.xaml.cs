/*
 * Shows the user's favorites as a list of buttons, with filters by user type, a way to add a
 * favorite and a way to open one. The constructor resolves the favorites manager, waits for it to
 * load every favorite with its children, caches that list and builds the buttons from it. Filter
 * buttons rebuild the display from the cached list. When the add popup or a details page
 * disappears, the list is reloaded from the manager and redrawn. The toolbar shows either a plus
 * or a minus item, and swapping them shows or hides the filter panel.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.Models;
using Melreza.Core.Localisation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.BU.Interface;
using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.Common.Scheme;
using Rg.Plugins.Popup.Extensions;
using Melreza.Core.Views.CustomControls;
using UserType = SyneRex.CoreShared.Common.Enum.Enumerator.UserType;

namespace Melreza.Core.Views.Pages.Favori
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoriPage : ContentPage
	{

        /// <summary>
        /// Cached full list that the filters read from; it is replaced only in the constructor and
        /// in PopUp_Disappearing.
        /// </summary>
        List<FavoriEntity> _favoriList;
        IFavoriManager _favoriManager;
        ToolbarItem _plus;
        ToolbarItem _minus;

        public FavoriPage () : base ()
		{
			InitializeComponent ();
            NavigationPage.SetTitleIcon(this, "favori_blanc.png");
            Title = AppResources.PageFavoriTitle;
            // Both items share one handler, which tells them apart by their Text, so "plus" and
            // "minus" must match the strings checked in PlusMinusIco_Clicked.
            _plus = new ToolbarItem("plus", "plusg.png", PlusMinusIco_Clicked, 0, 0);
            _minus = new ToolbarItem("minus", "minusg.png", PlusMinusIco_Clicked, 0, 0);

            InitVisual();
            // Only the plus item is added here; the minus item appears only after the panel has
            // been opened.
            ToolbarItems.Add(_plus);
            _favoriManager = AppContainer.Container.Resolve<IFavoriManager>();
            // Blocks the constructor until the load finishes; a failure surfaces through Result as
            // an AggregateException.
            _favoriList = Task.Run(() => _favoriManager.GetAllWithChildren(true)).Result.ToList();
            CreateButtons(_favoriList);
        }

        void InitVisual()
        {
            AjouterFavori.Text = AppResources.BoutonAjouterFavori;
            BtTous.Text = AppResources.BoutonTous;
            BtTransporteurs.Text = AppResources.BoutonUserType2;
            Bteleveurs.Text = AppResources.BoutonUserType0;
            BtAbattoirs.Text = AppResources.BoutonUserType1;
        }

       async void AjouterFavori_Clicked(object sender, EventArgs e)
        {
            // Empty localized names are left out of the choices; cancelling returns the cancel
            // label, which is checked next.
            string userType = await UserDialogs.Instance.ActionSheetAsync(AppResources.GenericPickUserType, AppResources.GenericCancel,null,null, Constant.LocalizedUserType().Values.ToList().Where(t => t != "").ToArray());
            if (userType != AppResources.GenericCancel)
            {
                UserType UserType;
                // Maps the chosen label back to its dictionary key and parses it as a UserType; if
                // parsing fails, no popup opens.
                if (Enum.TryParse(Constant.LocalizedUserType().Where(x => x.Value == userType).FirstOrDefault().Key, out UserType))
                {
                    PopupUser pop = new PopupUser(UserType, UserType);
                    // Reloading on Disappearing brings in any favorite the popup added.
                    pop.Disappearing += PopUp_Disappearing;
                    await Navigation.PushPopupAsync(pop);
                }
            }
        }

        async void PopUp_Disappearing(object sender, EventArgs e)
        {
            // Replaces the cache and shows the whole list, so any filter applied earlier no longer
            // limits what is shown.
            _favoriList = (await _favoriManager.GetAllWithChildren(true)).ToList();
            CreateButtons(_favoriList);
        }
        
        async void PopUp_PropertyChanged(object sender, EventArgs e)
        {
            if ((sender as PopupUser).TheChosenOne != null)
            {
                    CreateButtons((await _favoriManager.GetAllWithChildren(true)).ToList());
            }
        }

        /// <summary>
        /// Clears and refills the container; entries with a null or empty Nom get no button,
        /// inactive ones are grayed, and each button keeps the favorite Id for Button_Clicked.
        /// </summary>
        void CreateButtons(List<FavoriEntity> list)
        {
            Container.Children.Clear();
            foreach (var item in list)
            {
                if(!string.IsNullOrEmpty(item.Nom))
                {
                    ContentButtonPage btn = new ContentButtonPage(item.Nom,GenerateSecondLine(item), item.Id);
                    btn.Clicked += Button_Clicked;
                    if (!item.IsActive)
                    {
                        btn.GrayItOut();
                    }
                    Container.Children.Add(btn);
                }
            }
        }

        /// <summary>
        /// Returns Constant.UserType's label for the enum name of the favorite's type; any
        /// exception gives an empty second line.
        /// </summary>
        string GenerateSecondLine(FavoriEntity favori)
        {
            try
            {

                UserType s;
                if (favori.UserType.HasFlag(UserType.Eleveurs) && favori.TroupeauList.Count > 0)
                {
                    s = favori.UserType;
                    return Constant.UserType(s.ToString());
                }
                s = favori.UserType;
                return Constant.UserType(s.ToString());
            }
            catch (Exception) { return "";}
        
        }


        void PlusMinusIco_Clicked()
        {
            // Finds whichever of the two items is present; the toggle expects exactly one of them
            // in the toolbar.
            var myButton = ToolbarItems.FirstOrDefault(tlbI => tlbI.Text == "plus" || tlbI.Text == "minus");
            ToolbarItems.Remove(myButton);
            if (myButton.Text == "minus")
            {
                // Minus means the panel is open, so the row collapses to 0 and plus comes back;
                // opening sets the row to 115.
                RowHeight115.Height = 0;
                FilterPanel.IsVisible = false;
                ToolbarItems.Add(_plus);
                return;
            }
            RowHeight115.Height = 115;
            ToolbarItems.Add(_minus);
            FilterPanel.IsVisible = true;

        }

        void FilterActivated_Clicked(object sender,EventArgs e)
        {
            var button = ((Button)sender);
            // Unselect_all_filter_color casts every sibling to Button, so the panel's StackLayout
            // must hold only buttons or the loop throws InvalidCastException.
            var filterPanelCildren = ((StackLayout)button.Parent).Children;
            Unselect_all_filter_color(filterPanelCildren);

            // ClassId picks the filter; because HasFlag is used, a favorite with several type
            // flags appears under each matching filter. An unknown ClassId leaves all borders
            // reset and the list unchanged.
            switch (button.ClassId)
            {
                case "Tous":
                    button.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
                    button.BorderWidth = 4;
                    CreateButtons(_favoriList);
                    break;
                case "Eleveurs":
                    button.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
                    button.BorderWidth = 4;

                    CreateButtons(_favoriList.Where(f => f.UserType.HasFlag(UserType.Eleveurs)).ToList());
                    break;
                case "Transporteurs":
                    button.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
                    button.BorderWidth = 4;

                    CreateButtons(_favoriList.Where(f => f.UserType.HasFlag(UserType.Transporteurs)).ToList());
                    break;
                case "Abattoirs":
                    button.SetDynamicResource(Button.BorderColorProperty, "PageBackgroundColor");
                    button.BorderWidth = 4;

                    CreateButtons(_favoriList.Where(f => f.UserType.HasFlag(UserType.Abattoirs)).ToList());
                    break;
                default:
                    break;
            }
        }
        void Unselect_all_filter_color(IList<View> childrenButton)
        {
            foreach (Button button in childrenButton)
            {
                button.BorderColor = Color.Black;
                button.BorderWidth = 1;
            }
        }
        void Button_Clicked(object sender, EventArgs e)
        {
            // ObjectId is the favorite Id set in CreateButtons; the list is reloaded when the
            // details page disappears.
            var page = new FavoriDetails((sender as ContentButtonPage).ObjectId);
            page.Disappearing += PopUp_Disappearing;
            Navigation.PushAsync(page);
        }

    }
}
