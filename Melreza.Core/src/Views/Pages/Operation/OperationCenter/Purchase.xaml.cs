/*
 * Shows the 30 most recent archived purchase deals as swipeable buttons in a stack panel. The list
 * is loaded synchronously in the constructor, and the buttons are then built on a background task
 * with an entrance animation. Tapping a button opens a Summary page for its deal. Finishing that
 * page, or completing a swipe action on a button, refetches the deals through the deal manager and
 * rebuilds the stack without animation. Every change to the view's children is posted to the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models.Deal;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.Pages.Deal;
using Melreza.Core.Views.Pages.Operation.OperationCenter.Control;
using Melreza.Core.Localisation;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Purchase : ContentView
	{
	    private readonly IDealManager _dealManager;
	    private List<DealEntity> _notificationList;


        public Purchase()
        {
            _dealManager = AppContainer.Container.Resolve<IDealManager>();
            // Blocks until the archived purchases load, so the list is filled before F5 first
            // reads it; deals are ordered newest first by When and capped at 30.
            _notificationList = Task.Run(() => _dealManager.GetAllPurchaseArchived()).Result.OrderByDescending(mv => mv.When).Take(30).ToList();
        
            InitializeComponent();
            CanF5 = true;
            // Not awaited, so the first, animated build runs in the background after the view is
            // initialised.
            Task.Run(() => F5(true));
        }

	    public bool CanF5 { get; }
        private async Task Fetch()
        {
            var notificationList = await _dealManager.GetAllPurchaseArchived();
            // Replaces the list rather than changing it in place, so F5 iterates whichever list is
            // current when it starts.
            _notificationList = notificationList.OrderByDescending(mv => mv.When).Take(30).ToList();
        }
        private async Task F5(bool firstTime)
        {
            Device.BeginInvokeOnMainThread(() => {
                // The empty-state message is shown only when there are no deals to list.
                StackMessageNoMovement.IsVisible = !_notificationList.Any();

                foreach (var item in MainStackPanel.Children.Where(i => i is SwipableButtonDeal).ToList())
                {
                    ((SwipableButtonDeal)item).IsVisible = false;
                }

                // Queued ahead of the button adds below, so the old children are removed before
                // the new ones appear.
                MainStackPanel.Children.Clear();
            });

            foreach (var dealEntity in _notificationList)
            {
                SwipableButtonDeal button = new SwipableButtonDeal(dealEntity);
                button.Clicked += Button_Clicked;
                button.WhenActionHasBeenTaken += ActionFromSwipeHasBeenTaken;                
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime) button.Scale = 0.1;
                    MainStackPanel.Children.Add(button);
                });
                
                if (firstTime)
                {
                    // Moves the button one screen width to the left in 1 ms, so its slide-in
                    // starts off screen.
                    await Task.WhenAll(button.TranslateTo(-App.ScreenWidth, 0, 1));
                    // Not awaited, so each button's slide-in (750 ms) and growth from 0.1 to full
                    // size (1000 ms) overlap with the next buttons instead of running one after
                    // another.
                    Task.WhenAll(button.TranslateTo(0, 0, 750, Easing.CubicInOut),
                        button.ScaleTo(1, 1000));
                }
            }

            // The list holds at most 30 deals, so a count of 30 means older deals may have been
            // cut off; a bottom label is then appended after the buttons.
            if (_notificationList.Count >= 30)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainStackPanel.Children.Add(new BottomLabel());
                });
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Finds the deal whose Id matches the tapped button's ObjectId and opens its summary
            // as a purchase deal.
            Summary summary = new Summary(_notificationList.Find(mov => mov.Id == ((SwipableButtonDeal)sender).ObjectId), false, Enumerator.DealType.Purchase);
            summary.PropertyChanged +=Summary_PropertyChanged;
            await Navigation.PushAsync(summary);
        }

        private async void ActionFromSwipeHasBeenTaken(object sender, EventArgs e)
        {
            try
            {
                var btn = (SwipableButtonDeal) sender;
                // Refreshes only once the swipe reports that its action has been taken.
                if (btn.ActionHasBeenTaken)
                {
                    btn.PropertyChanged -= ActionFromSwipeHasBeenTaken;

                    await Fetch();
                    await F5(false);

                }
            }
            catch (Exception exception)
            {
                // Refresh failures are posted to the exception service instead of escaping this
                // async void handler.
                var appCenterService =
                    AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
                await appCenterService.PostExceptionAsync(exception);
            }
            
        }

        private async void Summary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                Summary summary = (Summary)sender;
                if (summary.IsDone)
                {
                    // Detached before the first await, so later property changes from the same
                    // summary do not start another refresh.
                    summary.PropertyChanged -= Summary_PropertyChanged;
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception)
            {
            }

        }

    }

}
