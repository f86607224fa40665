/*
 * Shows the current user's sale deals as a list of swipeable buttons, newest first, and lets the
 * user open a deal's summary or start a new deal. The constructor loads the deals and works out
 * once whether the provenance choice can be skipped, then F5 builds the list with an entrance
 * animation. After a swipe action or a finished summary page, Fetch reloads `_dealList` and F5
 * redraws it without animation. Changes to the visual tree go through
 * Device.BeginInvokeOnMainThread because F5 can run on a background thread.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Models.Deal;
using Melreza.Core.Service.Interface;
using Melreza.Core.Views.Control;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Deal.Sale
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Start
    {
        private IDealManager _dealManager;
        /// <summary>
        /// Sorted by CreationDate, newest first; F5 draws from it and Button_Clicked looks deals up
        /// in it by Id.
        /// </summary>
        private List<DealEntity> _dealList;
        private bool _shouldSkipProvenance;

        public Start()
        {
            InitializeComponent();

            MessageNoMovement.Text = Localisation.AppResources.LabelAlertNoMovement;
            _dealManager = AppContainer.Container.Resolve<IDealManager>();
            _dealList = new List<DealEntity>();
            // Blocks on a background task to load the deals, so a deal created yesterday comes
            // before one created four days ago.
            _dealList = Task.Run(() => _dealManager.GetAllSaleForMe()).Result.OrderByDescending(mv => mv.CreationDate).ToList();

            // Computed only here, so later changes to lots or troupeaux don't affect
            // StartNewDeal_Clicked.
            _shouldSkipProvenance = Task.Run(async () => { return await SkipSelectProvenanceOrNot(); }).Result;
            CanF5 = true;
            // The first build runs on a thread-pool thread with animation and is not awaited.
            Task.Run(() => F5(true));
        }

        private async Task<bool> SkipSelectProvenanceOrNot()
        {
            var user = Task.Run(() => AppContainer.Container.Resolve<SyneRex.CoreShared.Managers.IUserManager>().GetUser("CurrentUser")).Result;
            var userTroupeau = Task.Run(() => AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Result.Where(t => t.NumeroOperateur == user.Numero_Operateur).ToList();
            // Adds the lots not in quarantine to the current operator's troupeaux. One lot and no
            // troupeau gives 1, so the result is true; one of each gives 2, so it is false. A null
            // lot list makes the sum null, which also gives false.
            int? res = (await AppContainer.Container.Resolve<ILotManager>().GetAllNotInQuarantine())?.Count + userTroupeau.Count();
            return res == 1;
        }

        protected override void OnAppearing()
        {
            // Clears the sale badge each time the page is shown.
            AppContainer.Container.Resolve<IBadgerService>().Reset(SyneRex.CoreShared.Common.Enum.Enumerator.IconBadgeIndex.Sale);
            base.OnAppearing();
        }


        private async Task Fetch()
        {
            // Only replaces `_dealList`; F5 has to run afterwards to redraw.
            var list = await _dealManager.GetAllSaleForMe();
            _dealList = list.OrderByDescending(mv => mv.CreationDate).ToList();
        }

        internal void StartRefreshing()
        {
            // Runs the same badge reset as OnAppearing.
            OnAppearing();
        }

        private async Task F5(bool firstTime)
        {
            // Shows either the empty message row or the list row, then hides the old buttons
            // before clearing the stack.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!_dealList.Any())
                {
                    StackMessageNoMovement.IsVisible = true;
                    MainRow.Height = 0;
                    VoidRow.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    StackMessageNoMovement.IsVisible = false;
                    MainRow.Height = new GridLength(1, GridUnitType.Star);
                    VoidRow.Height = 0;
                }
                foreach (var item in MainStackPanel.Children.Where(i => i is SwipableButtonDeal).ToList())
                    ((SwipableButtonDeal)item).IsVisible = false;
                MainStackPanel.Children.Clear();
            });
            // Buttons are created here and added through the main-thread queue, so they keep the
            // list's order.
            foreach (var deal in _dealList)
            {
                var button = new SwipableButtonDeal(deal);
                button.WhenActionHasBeenTaken += ActionFromSwipeHasBeenTaken;
                button.Clicked += Button_Clicked;

                Device.BeginInvokeOnMainThread(() =>
                {
                    // On the first build each button starts at a tenth of its size.
                    if (firstTime)
                        button.Scale = 0.1;
                    MainStackPanel.Children.Add(button);
                });
                if (firstTime)
                {
                    // Jumps the button off-screen to the left in 1 ms, then slides it back over
                    // 750 ms while it grows to full size over 1000 ms.
                    await Task.WhenAll(new[] { button.TranslateTo(-App.ScreenWidth, 0, 1) });
                    Task.WhenAll(button.TranslateTo(0, 0, 750, Easing.CubicInOut), button.ScaleTo(1, 1000));
                }
            }
        }

        private async void ActionFromSwipeHasBeenTaken(object sender, EventArgs e)
        {
            try
            {
                var swipe = (SwipableButtonDeal)sender;
                // Reacts only once an action is taken, and unsubscribes so the same button can't
                // trigger another reload.
                if (swipe.ActionHasBeenTaken)
                {
                    swipe.WhenActionHasBeenTaken -= ActionFromSwipeHasBeenTaken;
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Matches the tapped button's ObjectId against the deal Ids.
            Summary page = new Summary(_dealList.Find(mov => mov.Id == ((SwipableButtonDeal)sender).ObjectId), false, SyneRex.CoreShared.Common.Enum.Enumerator.DealType.Sale);
            page.PropertyChanged += Summary_PropertyChanged;

            await Navigation.PushAsync(page);
        }

        private async void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var page = (Summary)sender;
                // The summary page signals completion through IsDone; this unsubscribes, then
                // reloads and redraws.
                if (page.IsDone)
                {
                    page.PropertyChanged -= Summary_PropertyChanged;
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception)
            {
            }
        }


        private void SetDemoTransportList()
        {
            // Replaces the list with three fixed deals dated one, four and two days ago.
            _dealList = new List<DealEntity>()
            {
                new DealEntity() { CreationDate = DateTime.Now.AddDays(-1), SaleDate = DateTime.Now.AddDays(-1), DealState = SyneRex.CoreShared.Common.Enum.Enumerator.DealState.Cancel },
                new DealEntity() { CreationDate = DateTime.Now.AddDays(-4), SaleDate = DateTime.Now.AddDays(-4), DealState = SyneRex.CoreShared.Common.Enum.Enumerator.DealState.Done },
                new DealEntity() { CreationDate = DateTime.Now.AddDays(-2), SaleDate = DateTime.Now.AddDays(-2), DealState = SyneRex.CoreShared.Common.Enum.Enumerator.DealState.Done },
            };
        }

        public bool CanF5 { get; set; }

        private void StartNewDeal_Clicked(object sender, EventArgs e)
        {
            // When exactly one lot or troupeau exists, this goes straight to Source with null
            // arguments; otherwise the user picks in SelectSource.
            if (_shouldSkipProvenance)
                Navigation.PushAsync(new Source(null, null), true);
            else Navigation.PushAsync(new SelectSource(), true);
        }
    }
}
