/*
 * Shows one lot as a page: the lot's name, then a tappable button for each animal fetched for it,
 * or a no-animal message when it has none. Edit opens a LotModificator page; when that page
 * reports that its parent must reload, the list is rebuilt and the request is held until this page
 * disappears. Delete asks for confirmation, sends the lot with a delete state, hands its animals
 * to DeleteLot, logs an analytics event, closes the page and then pushes the lot changes. Tapping
 * an animal opens its detail page.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Melreza.Details;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Melreza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LotView : ContentPage
    {
        private LotEntity _lot;
        private readonly IMelrezaManager _melrezaManager;
        private readonly ILotManager _lotManager;
        public bool ParentNeedsToReload { get; set; }
        /// <summary>
        /// Staged value that OnDisappearing copies into ParentNeedsToReload, so the caller sees the
        /// reload request once this page goes away.
        /// </summary>
        public bool ParentWillNeedToReload { get; private set; }

        public LotView(LotEntity lot)
        {
            _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();
            _lotManager = AppContainer.Container.Resolve<ILotManager>();
            InitializeComponent();
            _lot = lot;
            Init();
        }

        private void InitVisual()
        {
            Supprimer.Text = AppResources.GenericDelete;
            Supprimer.BackgroundColor = Theme.Red;
            Supprimer.BorderColor = Theme.Red;
            EditLot.Text = AppResources.GenericEdit;
        }

        protected override void OnDisappearing()
        {
            // Overwrites whatever was set before, so a false staged value clears an earlier
            // request when the page is left.
            ParentNeedsToReload = ParentWillNeedToReload;
            base.OnDisappearing();
        }

        private void Init()
        {
            // Clearing first lets Init run again after an edit without duplicating the lot name or
            // the buttons.
            Container.Children.Clear();
            // Task.Run runs the async fetch on the thread pool and Result waits for it, so the
            // rest of Init always sees a filled MelrezaList.
            _lot.MelrezaList = Task.Run(async () => await _melrezaManager.GetAllFromLotNumber(_lot.Id)).Result;
            var stackAnimaux = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 5,
                VerticalOptions = LayoutOptions.Center
            };
            StackNoMelreza.IsVisible = !_lot.MelrezaList.Any();

            MessageNoMelreza.Text = AppResources.AlertNoAnimalInTheLot;
            stackAnimaux.Children.Add(new BoxView { HeightRequest = 1, Opacity = .5, Color = Color.DarkGray });
            
            foreach (var melreza in _lot.MelrezaList)
            {
                // The name is shown only when it differs from the last four characters of the Id,
                // e.g. Id "FR1234567890" with Nom "7890" gives an empty name and a label of " "
                // plus birth and age.
                var nameOptional = "";
                if (melreza.Nom != melreza.Id.Substring(melreza.Id.Length - 4))
                {
                    nameOptional = melreza.Nom;
                }

                var melrezaButton = new ContentButtonPage(melreza.Id, nameOptional + " " + melreza.GetShortBirthAndAge(), null, melreza.Id, null, Enumerator.NotificationStatus.Default, melreza.GetImageSexe());
                melrezaButton.Clicked += MelrezaButton_Clicked;
                stackAnimaux.Children.Add(melrezaButton);
            }

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 5,
                Spacing = 1,
                VerticalOptions = LayoutOptions.Center
            };
            var nomLot = new DetailLabel(true)
            {
                TextColor = Color.Black,
                Text = _lot.Nom,
                VerticalTextAlignment = TextAlignment.Center
            };
            stack.Children.Add(nomLot);
            // The name stack is added before the animals so the lot name sits above the list.
            Container.Children.Add(stack);
            Container.Children.Add(stackAnimaux);

        }

        private void EditLot_Clicked(object sender, EventArgs e)
        {
            var modifier = new LotModificator(_lot);
            // This subscription is how an edit triggers a rebuild of this page.
            modifier.PropertyChanged += LotModificator_PropertyChanged;
            Navigation.PushAsync(modifier);
        }

        private void LotModificator_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                var viewModel = (LotModificator)sender;
                if (viewModel.ParentNeedsToReload)
                {
                    // Unsubscribing after the first reload stops later property changes from
                    // rebuilding the list again.
                    viewModel.PropertyChanged -= LotModificator_PropertyChanged;
                    ParentWillNeedToReload = viewModel.ParentNeedsToReload;
                    Init();
                }
            }
            catch (Exception)
            { }
        }


        public async void Supprimer_Clicked(object sender, EventArgs e)
        {
            try
            {
                var answer = await DisplayActionSheet(AppResources.LabelSupprimerLeLot, null, null, AppResources.BoutonYes, AppResources.BoutonNo);
                if (answer == AppResources.BoutonYes)
                {
                    // Kept before the delete so both DeleteLot and the analytics count use the
                    // list loaded by Init.
                    var melrezaListToDeleteFromLot = _lot.MelrezaList;

                    await _lotManager.InsertOrUpdate(_lot, Enumerator.TransmitState.Delete);

                    // An empty lot skips the animal call entirely.
                    if (melrezaListToDeleteFromLot.Count > 0)
                    {
                        await _melrezaManager.DeleteLot(melrezaListToDeleteFromLot);
                    }
                    // Both flags are set so the parent reloads whether it reads the value now or
                    // after OnDisappearing copies it.
                    ParentNeedsToReload = true;
                    ParentWillNeedToReload = true;
                    var dictionnary = new Dictionary<string, string>();
                    dictionnary.Add(
                        "USER", (await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Username);
                    dictionnary.Add("NUMBER_OF_MELREZA", melrezaListToDeleteFromLot.Count.ToString());
                    Analytics.TrackEvent("LotDeletedEvent", dictionnary);
                    // The page is closed before Push, so a failing Push reaches the catch after
                    // navigation has already happened.
                    await Navigation.PopAsync();
                    await _lotManager.Push();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the current-user lookup, goes to the exception service
                // rather than escaping this async void handler.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        private void PopNGo()
        {
            var oldStack = Navigation.NavigationStack.ToList();
            oldStack.RemoveAt(0);
            foreach (var page in oldStack)
            {
                Navigation.RemovePage(page);
            }
            Navigation.PushAsync(new MelrezaList());
        }

        private void MelrezaButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The Id comes from the tapped button; a failed cast or navigation error is
                // ignored by the empty catch.
                var bovinid = ((ContentButtonPage)sender).ObjectIdString;

                Navigation.PushAsync(new FicheMelreza(bovinid));
            }
            catch (Exception)
            { }
        }
    }
}
