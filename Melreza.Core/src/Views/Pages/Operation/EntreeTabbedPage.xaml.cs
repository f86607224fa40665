/*
 * Shows movement records returned by the sortie manager's GetAllFromOther, lets the user open a
 * detail page for one, and opens a QR reader popup on request. The constructor loads the list,
 * adds a scan button and one button per record, then calls F5. F5 rebuilds the panel from the
 * shared list and switches between the list row and the empty-message row. OnAppearing starts a
 * repeating timer that reloads the list in the background and calls F5 on the main thread. A
 * generation counter and CanF5 decide whether a timer keeps repeating.
 */
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Views.Components;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.CustomControls;
using QrLecteur = Melreza.Core.Views.Control.QrLecteur;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.QrCode;

namespace Melreza.Core.Views.Pages.Operation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntreeTabbedPage : ContentPage
    {
        private UserEntity _user;
        private ISortieManager _sortieManager;
        private List<SortieEntity> _listSortie;
        private SanitraceNotification _sortieEntityScanned;
        /// <summary>
        /// Incremented on every OnAppearing; a timer repeats only while its captured value still
        /// equals this field, so only the latest timer keeps going.
        /// </summary>
        private int _timerGeneration;


        /// <summary>
        /// Setting this false makes the running timer stop at its next tick.
        /// </summary>
        public bool CanF5 { get; set; }

        public EntreeTabbedPage()
        {
            InitializeComponent();

            NavigationPage.SetTitleIcon(this, "entree.png");
            Title = "Entrées";

            _sortieManager = AppContainer.Container.Resolve<ISortieManager>();

            // Blocks the constructor until the manager returns; F5 reads this list.
            _listSortie = Task.Run(() => _sortieManager.GetAllFromOther()).Result.ToList();

            var scanButton = new DefaultButton
            {
                Text = "Scanner un QR Code"
            };

            scanButton.SetDynamicResource(Button.BorderColorProperty, nameof(ThemeColor.PageBackgroundColor));
            scanButton.SetDynamicResource(Button.TextColorProperty, nameof(ThemeColor.PageBackgroundColor));

            scanButton.Clicked += ScanButton_Clicked;

            MainStackPanelScan.Children.Add(scanButton);

            foreach (var operation in _listSortie)
            {
                // The count is the number of comma-separated parts, so "a,b,c" gives "3 bovins"
                // and an empty string still gives "1 bovins".
                var button = new DefaultButtonTyped<SortieEntity>(operation)
                {
                    Text = $"De: {operation.NumeroOperateurVendeur} le {operation.DateDeDeclaration.ToString("dd-MM-yyyy")} {operation.MelrezaList.Split(',').Count().ToString()} bovins"
                };

                button.Clicked += Button_Clicked;

                MainStackPanel.Children.Add(button);
            }

            MessageNoMovement.Text = AppResources.LabelAlertNoMovement;

            CanF5 = true;

            // F5 clears MainStackPanel, so the buttons added above are replaced by the ones F5
            // builds.
            F5();
        }

        protected override void OnAppearing()
        {
            // The incremented value is captured so this timer can tell whether a newer one has
            // started.
            var generation = ++_timerGeneration;
            Device.StartTimer(TimeSpan.FromSeconds(Constant.F5Time), () =>
            {
                Task.Factory.StartNew(async () =>
                {
                    // Replaces the shared list from a background thread; F5 reads it afterwards on
                    // the main thread.
                    _listSortie = Task.Run(() => _sortieManager.GetAllFromOther()).Result.ToList();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        F5();
                    });
                });

                // The timer repeats while CanF5 is true and no newer timer has been started;
                // otherwise it stops at the next tick.
                return CanF5 && generation == _timerGeneration;
            });

            base.OnAppearing();
        }

        private void F5()
        {
            // With an empty list the list row gets zero height and the message row takes the
            // remaining space; otherwise the heights are swapped.
            if (!_listSortie.Any())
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

            foreach (var item in MainStackPanel.Children)
            {
                // Each old child's disappear call is started without awaiting, before the children
                // are removed below.
                Task.Run(() => ((ContentButtonPage)item).MakeItDisappear());
            }

            MainStackPanel.Children.Clear();

            foreach (var entity in _listSortie)
            {
                // Labels each entry with its When time as day, full month name, year, hour and
                // minute in the app's resource culture.
                var contentButton = new ContentButtonPage(entity.When.ToString("dd-MMMM-yyyy HH:mm", AppResources.Culture), "");
                // Each lambda captures its own loop entity, so every button opens its own record.
                contentButton.Clicked += (s, e) => Navigation.PushAsync(new EntreeSortieDetails(entity, false));
                MainStackPanel.Children.Add(contentButton);
            }
        }

        private async void ScanButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The popup opens only when the permission check returns true.
                if (await App.CheckCameraPermissions())
                    await Navigation.PushPopupAsync(new QrLecteur(false));
            }
            catch (Exception ex)
            {
                // Failures are posted to the event handler service, then their message is shown in
                // an alert.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
                UserDialogs.Instance.Alert(ex.Message, AppResources.GenericError);
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // The cast holds because this handler is attached only to the typed buttons built in
            // the constructor.
            var button = (DefaultButtonTyped<SortieEntity>)sender;
            Navigation.PushAsync(new EntreeSortieDetails(button.Object, false));
        }

        private void Refresh(object sender, EventArgs e)
        {
            // Shows an alert without awaiting it.
            UserDialogs.Instance.AlertAsync("BOOOM");
        }
    }
}
