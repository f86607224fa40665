/*
 * A developer test page: it folds and unfolds a framed panel, lets other code attach tap handlers
 * to two of its elements, and offers buttons that write a sample record into each of two
 * notification repositories resolved from the Autofac container and show the outcome in an alert.
 * It also opens several popups and switches the app between two themes by replacing the
 * application's merged resource dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Acr.UserDialogs;
using System.Linq;
using Autofac;
using Melreza.Core.Common.Scheme;
using Melreza.Core.DAL.Repositories.Interface;
using Melreza.Core.Models.Notification;
using Melreza.Core.Themes;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Tutorial;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.LocalRepository;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.Services;

namespace Melreza.Core.Views.Pages.MenuPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevPage : ContentPage
    {
        public DevPage()
        {
            // InitializeComponent must run first, because it creates the named XAML elements that
            // the next lines set.
            InitializeComponent();

            ActionButtonFolded.Text = "FoodChainNotification";
            ActionButtonUnFolded.Text = "MovementNotification";
            NavigationPage.SetTitleIcon(this, "dev.png");
        }

        /// <summary>
        /// The outer frame and the folded button get the same color so that they stay visually
        /// matched.
        /// </summary>
        internal void UpdateBorderColor(Color color)
        {
            FrameContainer.OutlineColor = color;
            ActionButtonFolded.BorderColor = color;
        }

        /// <summary>
        /// Each call adds a new recognizer, so calling it twice makes a single tap on Modifier run
        /// both handlers.
        /// </summary>
        internal void ModifierAddEventHandler(EventHandler action)
        {
            var g = new TapGestureRecognizer();
            g.Tapped += action;
            Modifier.GestureRecognizers.Add(g);
        }

        /// <summary>
        /// Same pattern as ModifierAddEventHandler, applied to the Nettoyer element.
        /// </summary>
        internal void DesinfecterAddEventHandler(EventHandler action)
        {
            var g = new TapGestureRecognizer();
            g.Tapped += action;
            Nettoyer.GestureRecognizers.Add(g);
        }

        /// <summary>
        /// The toggle is keyed on FrameContainer.IsVisible: folding removes the clicked button from
        /// MainStack and shows both frames, while unfolding hides them and re-inserts
        /// ActionButtonFolded at index 0, the top of MainStack.
        /// </summary>
        private void DeployButton_Clicked(object sender, EventArgs e)
        {
            if (!FrameContainer.IsVisible)
            {
                this.ActionButtonFolded.IsVisible = false;

                MainStack.Children.Remove((DefaultButton)sender);
                this.FrameContainer.IsVisible = true;
                this.FrameExtContainer.IsVisible = true;


            }
            else
            {
                this.FrameContainer.IsVisible = false;
                this.FrameExtContainer.IsVisible = false;
                this.ActionButtonFolded.IsVisible = true;

                MainStack.Children.Insert(0, this.ActionButtonFolded);
            }
        }



        /// <summary>
        /// Runs a round trip against the animal notification repository: resolve it, insert a
        /// record in WAIT_PUSH state, read everything back, then show one alert built from the
        /// pieces joined by sep.
        /// </summary>
        private async void TestTreatmentTable_Clicked(object sender, EventArgs e)
        {
            string txt = "";

            IAnimalNotificationRepository treatmentRepository = AppContainer.Container.Resolve<IAnimalNotificationRepository>();

            string sep = " -|- ";

            txt += $" IFoodChainNotificationRepository GETS Resolved?? {treatmentRepository != null} {sep}";

            // A fresh Guid is generated on every tap, so each run submits a record with a new Id.
            bool Inserted = await treatmentRepository.InsertOrUpdateAsync(new AnimalNotification { Id = Guid.NewGuid() }, Enumerator.TransmitState.WAIT_PUSH);

            txt += $" IFoodChainNotificationRepository GETS Inserted?? {Inserted} {sep}";

            // The alert shows the first record returned, which is not necessarily the one just
            // inserted.
            var all = await treatmentRepository.GetAllAsync(false);

            txt += $" IFoodChainNotificationRepository treatment WAIT_PER?? {all.FirstOrDefault().Id}";

            await UserDialogs.Instance.AlertAsync(txt);


        }


        /// <summary>
        /// Same round trip as TestTreatmentTable_Clicked, but against the food chain repository,
        /// with the record identified by DonneurOrdre_Nom instead of an Id.
        /// </summary>
        private async void TestFoodChainTable_Clicked(object sender, EventArgs e)
        {

            string txt = "";

            IFoodChainNotificationRepository treatmentRepository = AppContainer.Container.Resolve<IFoodChainNotificationRepository>();

            string sep = " -|- ";

            txt += $" IFoodChainNotificationRepository GETS Resolved?? {treatmentRepository != null} {sep}";

            bool Inserted = await treatmentRepository.InsertOrUpdateAsync(new FoodChainNotification { DonneurOrdre_Nom = "TEST MARTIN" }, Enumerator.TransmitState.WAIT_PUSH);

            txt += $" IFoodChainNotificationRepository GETS Inserted?? {Inserted} {sep}";

            var all = await treatmentRepository.GetAllAsync(false);

            txt += $" IFoodChainNotificationRepository treatment DonneurOrdre?? {all.FirstOrDefault().DonneurOrdre_Nom}";

            await UserDialogs.Instance.AlertAsync(txt);
        }



        private async void TestTuto_Clicked(object sender, EventArgs e)
        {
            // The first RootPage on the modal stack is passed to Home; if there is none, the as
            // cast yields null and Home receives null.
            await Navigation.PushPopupAsync(new Home(Navigation.ModalStack.FirstOrDefault(pag => pag is RootPage) as RootPage));
        }
        private async void CoralTestContact_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new Contact());
        }

        private void GoListBoucle_Clicked(object sender, EventArgs e)
        {
            // Opens BoucleList with three fixed sample identifiers and the flag set to false.
            Navigation.PushPopupAsync(new BoucleList(new List<string> { "BE123695874", "BE85642365", "BE45891236" }, false));
        }

        void Pressed(object sender, EventArgs e)
        {
            // Pauses execution here when a debugger is attached.
            Debugger.Break();
        }
        void PopupLogin(object sender, EventArgs e)
        {
            Navigation.PushPopupAsync(new PopUpLogin());
        }
        void TrowToAppCenta(object sender, EventArgs e)
        {
            // The merged dictionaries are cleared before the new theme is added so that keys from
            // the previous theme do not linger.
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            if (mergedDictionaries != null)
            {
                mergedDictionaries.Clear();
                RalvatecTheme ralvatecMergeResourceDictionary = new RalvatecTheme();
                mergedDictionaries.Add(ralvatecMergeResourceDictionary);
                IStatusBarPlatformSpecific statusBarPlatformSpecific = DependencyService.Get<IStatusBarPlatformSpecific>();
                // The cast assumes the theme defines StatusBarColor as a Color; the status bar is
                // then recolored through the platform service.
                Color my_color = (Color)ralvatecMergeResourceDictionary["StatusBarColor"];
                statusBarPlatformSpecific.SetStatusBarColor(my_color);
            }
        }
        void ThrowNotAppCenta(object sender, EventArgs e)
        {
            // Same theme swap as TrowToAppCenta but with VelvalinTheme; here the status bar color
            // is only converted to a hex string.
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            if (mergedDictionaries != null)
            {
                mergedDictionaries.Clear();
                VelvalinTheme velvalinMergeResourceDictionary = new VelvalinTheme();
                mergedDictionaries.Add(velvalinMergeResourceDictionary);
                DependencyService.Get<IStatusBarPlatformSpecific>();
                var statusBarColorHex = ((Color)velvalinMergeResourceDictionary["StatusBarColor"]).ToHex();

            }
        }
    }
}
