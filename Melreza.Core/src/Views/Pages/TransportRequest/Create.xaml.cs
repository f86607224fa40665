/*
 * Shows a page of the current user's deals, taking up to 15 of the newest purchases and up to 15
 * of the newest sales from the deal manager and rendering each as a swipeable deal button. The
 * constructor fills the deal list by waiting on both queries, then starts rendering on a
 * background task. Completed swipe actions and a finished Summary both re-run Fetch and then F5 to
 * rebuild the buttons. Tapping the open-deals area animates the frame between its recorded full
 * height and a collapsed height, and rotates a button.
 */
using Autofac;
using SyneRex.CoreShared.DependencyInjection;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models.Deal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.TransportRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Create : ContentPage
    {
        private IDealManager _dealManager;
        /// <summary>
        /// Holds purchases first and then sales, with each group newest first, so the whole list is
        /// not sorted by date; at most 30 entries.
        /// </summary>
        private List<DealEntity> _notificationList;
        public bool CanF5 { get; }
        /// <summary>
        /// Full height of the frame, recorded on the first tap while the value is still below 1.
        /// </summary>
        public double HeightOfFrame { get; private set; }
        public Create()
        {
            InitializeComponent();
            
            _dealManager = AppContainer.Container.Resolve<IDealManager>();

            _notificationList = Task.Run(() => _dealManager.GetAllPurchaseForMe()).Result.OrderByDescending(mv => mv.CreationDate).Take(15).ToList();

            _notificationList.AddRange(Task.Run(() => _dealManager.GetAllSaleForMe()).Result.OrderByDescending(mv => mv.CreationDate).Take(15).ToList());

            InitializeComponent();


            CanF5 = true;

            // First render, with the entrance animation; it is not awaited.
            Task.Run(() => F5(true));
        }

        private void DeployAllOpenDeal_Tapped(object sender, EventArgs e)
        {
            // Stops any running toggle animation so that a tap during one restarts from the
            // current height.
            FrameExtContainer.AbortAnimation("invis");

            if(HeightOfFrame < 1d)
            {
                HeightOfFrame = FrameExtContainer.Height;
            }

            double start = FrameExtContainer.Height,
                    end = GetEndingHeight();

            double endRotation = 180d;

            // A frame below its recorded height is collapsed, so it expands back to it. Otherwise
            // it collapses to the stack height plus 4. For example, with 300 recorded and a stack
            // of 60, the first tap animates 300→64 and the next tap 64→300, each in 16 ms steps
            // over 1000 ms.
            if (FrameExtContainer.Height < HeightOfFrame)
            {
                endRotation = -360d;
                end = HeightOfFrame;
            }

            Action<double> callback = input => FrameExtContainer.HeightRequest = input;
            uint rate = 16,
                length = 1000;
            Easing easing = Easing.CubicInOut;

            Task.Run(async () => await this.FavoriButtonHidden.RotateTo(endRotation, 1000, Easing.CubicInOut));
            FrameExtContainer.Animate("invis", callback, start, end, rate, length, easing);
        }

        private double GetEndingHeight()
        {
            double height = ControlStack.Height;

            height = height + 4d;

            return height;
        }

        private async Task Fetch()
        {
            var notificationForPurchases = await _dealManager.GetAllPurchaseForMe();

            _notificationList = notificationForPurchases.OrderByDescending(mv => mv.CreationDate).Take(15).ToList();

            var notificationForSales = await _dealManager.GetAllSaleForMe();

            _notificationList.AddRange(notificationForSales.OrderByDescending(mv => mv.CreationDate).Take(15).ToList());
        }

        private async Task F5(bool firstTime)
        {
            // Queues the clearing on the main thread before the button adds below are queued; the
            // message shows only for an empty list.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.MessageNoMovement.IsVisible = !_notificationList.Any();

                foreach (var ui in this.Container.Children.Where(i => i is Views.Control.SwipableButtonDeal).ToList())
                {
                    ((Views.Control.SwipableButtonDeal)ui).IsVisible = false;
                }

                this.Container.Children.Clear();
            });

            foreach (var item in _notificationList)
            {
                Views.Control.SwipableButtonDeal button = new Views.Control.SwipableButtonDeal(item);
                button.Clicked += Button_Clicked;
                button.WhenActionHasBeenTaken += ActionFromSwipeHasBeenTaken;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (firstTime)
                    {
                        button.Scale = 0.1;
                    }
                    this.Container.Children.Add(button);
                });

                // Each button jumps off-screen to the left in 1 ms, then slides back over 750 ms
                // while scaling from 0.1 to 1 over 1000 ms. Only the jump is awaited, so the
                // buttons start one after another.
                if (firstTime)
                {
                    await Task.WhenAll(button.TranslateTo(-App.ScreenWidth, 0, 1));
                    Task.WhenAll(button.TranslateTo(0, 0, 750, Easing.CubicInOut), button.ScaleTo(1, 1000));
                }
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            DealEntity notification = _notificationList.Find(mov => mov.Id == ((Views.Control.SwipableButtonDeal)sender).ObjectId);
        }

        private async void ActionFromSwipeHasBeenTaken(object sender, EventArgs e)
        {
            try
            {
                ((Views.Control.SwipableButtonDeal)sender).WhenActionHasBeenTaken -= ActionFromSwipeHasBeenTaken;
                await Fetch();
                await F5(false);
            }
            catch (Exception ex)
            {
                // Reports refresh failures through the resolved logging service.
                await AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private async void Summary_WhenIsDone(object sender, EventArgs e)
        {
            try
            {
                var obj = (Summary)sender;

                // Refreshes only once the Summary reports done, detaching first so that it happens
                // once.
                if(obj.IsDone)
                {
                    obj.WhenIsDone -= Summary_WhenIsDone;
                    await Fetch();
                    await F5(false);
                }
            }
            catch (Exception)
            {

            }
        }

        private void StartNewFromBarn_Clicked(object sender, EventArgs e)
        {

        }

        private void StartNewFromHome_Clicked(object sender, EventArgs e)
        {

        }
    }
}
