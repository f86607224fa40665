/*
 * Shows every stored notification in a popup and closes it on request. The constructor resolves
 * INotificationManager from the container, loads the full list, then builds one News view per
 * entry. A tap on WholePage or on the arrow goes through CloseAllPopup, which pops all popups and
 * then has INotificationResponseManager push. The arrow turns on open and again on close.
 */
namespace Melreza.Core.Views.Pages.NotificationCenter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using SyneRex.CoreShared.DependencyInjection;
    using Autofac;
    using global::Melreza.Core.BU.Interface;
    using global::Melreza.Core.Localisation;
    using global::Melreza.Core.Models.NotificationCenterEntity;
    using global::Melreza.Core.Views.Pages.NotificationCenter.Control;
    using Rg.Plugins.Popup.Enums;
    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class All : PopupPage
    {
        private List<NotificationEntity> _notificationList;
        private INotificationManager _notificationManager;

        public bool IsPopupPopping { get; private set; }

        public All()
        {
            this.InitializeComponent();
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += this.Close_Tapped;
            this.WholePage.GestureRecognizers.Add(tapGestureRecognizer);
            this._notificationManager = AppContainer.Container.Resolve<INotificationManager>();
            // The constructor blocks here until GetAll finishes, so the list is filled before Init
            // reads it.
            this._notificationList = Task.Run(() => this._notificationManager.GetAll()).Result.ToList();

            this.Init();
            this.InitVisual();
        }

        private void InitVisual()
        {
            this.MessageNoNotification.Text = AppResources.LabelNoNotifications;
        }

        private void Init()
        {
            // The empty-state message is shown when the list is null or has no entries.
            if (this._notificationList != null && this._notificationList.Any())
            {
                this.StackMessageNoNotification.IsVisible = false;
            }
            else
            {
                this.StackMessageNoNotification.IsVisible = true;
            }

            foreach (var item in this._notificationList)
            {
                // Each entry is added to MainStack in the order GetAll returned it.
                this.MainStack.Children.Add(new News(item));
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            this.CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false stops the plugin from closing the page on a background tap, so
            // closing goes through the WholePage gesture instead.
            return false;
        }

        private void ArrowClose(object sender, EventArgs e)
        {
            this.CloseAllPopup();
        }

        private async void CloseAllPopup()
        {
            this.CancelAnimations();
            this.Arrow.CancelAnimations();
            // This flag is set before the await, so other code can see a close in progress while
            // popups are still on screen.
            this.IsPopupPopping = true;
            // After opening leaves the arrow at -180, turning to 360 sweeps 540 degrees in 400 ms
            // while the popups are removed.
            await Task.WhenAll(this.Arrow.RotateTo(360, 400), this.Navigation.PopAllPopupAsync());

            // send notif response
            var notifRes = AppContainer.Container.Resolve<INotificationResponseManager>();
            // The push runs only after both the rotation and the popping have finished.
            await notifRes.Push();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // On opening, the arrow turns to -180 over one second.
            await this.Arrow.RotateTo(-180, 1000);
        }
    }
}
