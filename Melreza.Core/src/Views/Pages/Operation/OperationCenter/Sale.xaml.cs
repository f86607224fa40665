/*
 * Shows up to the 30 most recent archived sale deals as a list of swipeable buttons. The
 * constructor loads the list and starts F5 in the background. Fetch reloads the list into the
 * shared _notificationList, and F5 rebuilds MainStackPanel from it, sending every UI change to the
 * main thread. Tapping a button opens a Summary page, and either a completed swipe action or a
 * finished summary runs Fetch and then F5, so the view reflects the change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Views.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.DependencyInjection;
using System.Linq;
using SyneRex.CoreShared.Logger;
using Melreza.Core.Models.Deal;
using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.Views.Pages.Deal;
using System.ComponentModel;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sale : ContentView
    {
        private IDealManager _dealManager;
        public bool CanF5 { get; }

        /// <summary>
        /// Holds at most 30 deals, newest first by When. F5 renders from it and Button_Clicked
        /// looks up the tapped deal in it.
        /// </summary>
        List<DealEntity> _notificationList;
        public Sale()
        {
            _dealManager = AppContainer.Container.Resolve<IDealManager>();
            // Loaded and waited on before F5 starts, so the first render already has data.
            _notificationList = Task.Run(() =>
            {
                return _dealManager.GetAllSaleArchived();
            }).Result.OrderByDescending(mv => mv.When).Take(30).ToList();
            InitializeComponent();
            CanF5 = true;
            // Runs the first render with its entrance animation on a background thread; the task
            // is not awaited.
            var z = Task.Run(() => F5(true));
        }

        #region Private

        async Task Fetch()
        {
            var taskList = await _dealManager.GetAllSaleArchived();
            _notificationList = taskList.OrderByDescending(mv => mv.When).Take(30).ToList();
        }

        async Task F5(bool firstTime)
        {
            // remove all item
            Device.BeginInvokeOnMainThread(() =>
            {
                // The empty-state message is visible only when the list has no deals.
                StackMessageNoMovement.IsVisible = !_notificationList.Any();
                foreach (var item in MainStackPanel.Children.Where(i => i is SwipableButtonDeal).ToList())
                {
                    ((SwipableButtonDeal)item).IsVisible = false;
                }
                // Queued on the main thread ahead of the additions below, so the old children are
                // removed before the new buttons arrive.
                MainStackPanel.Children.Clear();
            });

            foreach (var item in _notificationList)
            {
                SwipableButtonDeal button = new SwipableButtonDeal(item);
                button.Clicked += Button_Clicked;
                button.WhenActionHasBeenTaken += ActionFromSwipeHasBeenTaken;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime)
                        button.Scale = 0.1;
                    MainStackPanel.Children.Add(button);
                });
                // On first render each button jumps one screen width to the left in 1 ms, then
                // slides back while growing from 0.1 to full size. The loop waits only for the
                // jump, so the slides of successive buttons overlap.
                if (firstTime)
                {
                    await Task.WhenAll(button.TranslateTo(-App.ScreenWidth, 0, 1));
                    Task.WhenAll(button.TranslateTo(0, 0, 750, Easing.CubicInOut),
                                 button.ScaleTo(1d, 1000));
                }
            }
            // bottom label
            if (_notificationList.Count >= 30)
            {
                // Reaching the 30-item cap adds a bottom label after the buttons.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MainStackPanel.Children.Add(new Control.BottomLabel());
                });
            }
        }
        #endregion

        #region Event
        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Finds the deal by the tapped button's ObjectId; false and Sale are passed through to
            // Summary.
            var summary = new Pages.Deal.Summary(
                _notificationList.Find(mov => mov.Id == ((SwipableButtonDeal)sender).ObjectId), false, Enumerator.DealType.Sale);
            // Subscribed before the push so a completed summary triggers a reload.
            summary.PropertyChanged += Summary_PropertyChanged;
            await Navigation.PushAsync(summary);
        }

        private async void ActionFromSwipeHasBeenTaken(object sender, EventArgs e)
        {
            try
            {
                SwipableButtonDeal button = (SwipableButtonDeal)sender;
                // Reloads only once the swipe action has actually been taken.
                if ((button as SwipableButtonDeal).ActionHasBeenTaken)
                {
                    button.PropertyChanged -= ActionFromSwipeHasBeenTaken;
                    // Fetch must finish before F5 so the rebuild uses the refreshed list.
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported here because an async void handler has no caller to
                // catch them.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void Summary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                Pages.Deal.Summary summary = (Pages.Deal.Summary)sender;
                if (summary.IsDone)
                {
                    // Unsubscribed before reloading so later property changes on the same summary
                    // don't reload again.
                    summary.PropertyChanged -= Summary_PropertyChanged;
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
