/*
 * Shows one deal as a read-only summary page (operation number, sale date, seller, buyer, price
 * and one foldable entry per animal) and lets the user mark it refused. The constructor waits
 * synchronously for the deal type and current user, builds the view from the deal, then starts the
 * state-indicator animation without awaiting it. Both action handlers follow the same order: set
 * the new state, animate the indicator, leave the page and raise WhenIsDone, then save and push.
 * Scrolling slides a truck image sideways in proportion to how far the content has scrolled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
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
using Melreza.Core.Models.Deal;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.TransportRequest
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Summary : ContentPage
    {
        /// <summary>
        /// The deal on display, read by Init and the button builder and changed in place by the
        /// action handlers before it is saved.
        /// </summary>
        private DealEntity _notification;

        /// <summary>
        /// list des animaux
        /// </summary>
        private List<MelrezaEntity> _melrezaList;
        private IDealManager _dealManager;
        private bool _isPurchase;
        private UserEntity _me;
        public bool IsDone { get; set; }

        /// <summary>
        /// Offset of the last forward scroll, used to tell forward scrolling from backward.
        /// </summary>
        private double _previousScrollPosition;

        public Summary(DealEntity notification)
        {
            InitializeComponent();
            _notification = notification;
            _dealManager = AppContainer.Container.Resolve<IDealManager>();

            // Task.Run(...).Result blocks the constructor until each call finishes.
            var answer = Task.Run(() => _dealManager.DefineDealType(
                new List<DealEntity>
                {
                    _notification
                }, null)).Result;

            _me = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;

            DefineNextAction();

            _melrezaList = new List<MelrezaEntity>();

            ShowHideErrorMessageStack();

            Init();
            InitVisual();

            // Not awaited, so the constructor returns while the animation runs; this is why
            // SetTransportStateIndicator marshals its label and image changes to the main thread.
            var setIndicatorInThread = Task.Run(() => SetTransportStateIndicator());
        }

        private void DefineNextAction()
        {
            // The action buttons stay hidden once the deal carries the Refusé flag.
            ActionStack.IsVisible =
                !_notification.DealState.HasFlag(Enumerator.DealState.Refusé);
        }

        /// <summary>
        /// Gets the colour, image and text for the deal's current state, colours the label and
        /// underline, then fades and spins the icon out over 500 ms, swaps the image and fades and
        /// spins it back to 0°.
        /// </summary>
        private async Task SetTransportStateIndicator()
        {
            _notification.SetSateVisualAsset(out var color, out var image, out var text);

            Device.BeginInvokeOnMainThread(() =>
            {
                StateLabel.Text = text ?? "";
                StateLabel.TextColor = color;
                StateUnderline.Color = color;
            });

            await Task.WhenAll(StateIcon.FadeTo(0, 500), StateIcon.RotateTo(720, 500));

            Device.BeginInvokeOnMainThread(() => { StateIcon.Source = image; });

            await Task.WhenAll(StateIcon.FadeTo(1, 500), StateIcon.RotateTo(0, 500));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void InitVisual()
        {
            DateDealLabel.Text = AppResources.LabelDateDeVente;
        }

        /// <summary>
        /// Copies only the non-null entries of AnimalList into _melrezaList; any exception is
        /// reported to the AppCenter service.
        /// </summary>
        private async void FillupMelrezaList()
        {
            try
            {
                var _melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

                foreach (var melreza in _notification.AnimalList)
                {
                    if (melreza != null)
                    {
                        _melrezaList.Add(melreza);
                    }
                }
            }
            catch (Exception e)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
            }
        }

        private void ShowHideErrorMessageStack()
        {
        }

        private void Modifier_Clicked(object sender, EventArgs e)
        {
        }

        private void Init()
        {
            try
            {
                // The operation-number row is shown only for a positive id.
                if (_notification.IntegerId > 0)
                {
                    ContainerDetailsNumeroOperation.IsVisible = true;
                    NumeroOperation.Text = _notification.IntegerId.ToString();
                }

                // Gives the full weekday name, two-digit day, full month name, year and 24-hour
                // time, with names in the current culture.
                DateDeal.Text = _notification.SaleDate.ToString("dddd dd-MMMM-yyyy HH:mm");
                Origin.Text = _notification.Seller.Nom + " " + _notification.Seller.NumeroOperateur;
                Destination.Text = _notification.Buyer.Nom + " " + _notification.Buyer.NumeroOperateur;
                Prix.Text = $"{_notification.Price} €";

                if (_notification.AnimalList.Any())
                {
                    foreach (var melreza in _notification.AnimalList)
                    {
                        CreateMelrezaButton(melreza);
                    }
                }
            }
            catch (Exception e)
            {
                // Not awaited, so the report runs after Init has already returned.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(e);
            }
        }

        private void CreateMelrezaButton(MelrezaEntity melreza)
        {
            var foldableBtn = new FoldableButton(melreza);

            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            stackLayout.Children.Add(new DetailLabel()
                {Text = $"{melreza.GetShortBirthAndAge()} - {melreza.SexeSymbol()}", HorizontalOptions = LayoutOptions.FillAndExpand});
            stackLayout.Children.Add(new DetailLabel()
            {
                Text = melreza.ComprehensiveTypeRacial(), TextColor = Color.DarkGray,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            foldableBtn.Add(stackLayout);

            // The status strip is added only when a status object exists and its text is not
            // blank.
            if (melreza.Status != null && !string.IsNullOrWhiteSpace(melreza.Status.Status))
            {
                foldableBtn.Add(new ShortStatusStack(melreza.Status));
            }

            var priceTag = new PriceTag()
            {
                MelrezaId = melreza.Id,
                Price = _notification.DealMelrezaList.FirstOrDefault(b => b.MelrezaId == melreza.Id)?.Price ?? 0
            };

            foldableBtn.Add(priceTag);

            ContainerMelrezaSource.Children.Add(foldableBtn);
        }

        private async Task SaveAndGo()
        {
            // Sets the stored count from the list just before saving.
            _notification.AnimalCount = _notification.AnimalList.Count();

            bool answer;
            
            // The single & runs Push even when InsertOrUpdate returns false; the toast appears
            // only when both return true.
            answer = await _dealManager.InsertOrUpdate(_notification) &
            await _dealManager.Push();

            if (answer)
            {
                UserDialogs.Instance.Toast(AppResources.LabelSynchronisationComplete, new TimeSpan(0, 0, 5));
            }
        }

        public event EventHandler WhenIsDone;

        /// <summary>
        /// Pops one page by default or goes back to the root, and raises WhenIsDone only after that
        /// navigation finishes.
        /// </summary>
        private async Task PopIt(bool popToLast = true)
        {
            if (popToLast)
            {
                await Navigation.PopAsync(true);
            }
            else
            {
                await Navigation.PopToRootAsync(true);
            }
            WhenIsDone?.Invoke(this, null);

        }

        protected override void OnDisappearing()
        {
            IsDone = true;
            base.OnDisappearing();
        }

        /// <summary>
        /// Marks the deal refused and stamps PurchaseDate with the local time before the shared
        /// animate, leave and save sequence.
        /// </summary>
        async void Over_Clicked(System.Object sender, System.EventArgs e)
        {
            // Blocks further taps on the action buttons so the sequence cannot start twice.
            ActionStack.InputTransparent = true;

            _notification.PurchaseDate = DateTime.Now;
            _notification.DealState = Enumerator.DealState.Refusé;

            await SetTransportStateIndicator();
            // The page is gone and WhenIsDone has fired before the save starts, so listeners run
            // before the deal is stored.
            await this.PopIt();
            await this.SaveAndGo();
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (_previousScrollPosition < e.ScrollY)
            {
                // Maps scroll progress to a horizontal offset: with ScrollY 200, a scroll height
                // of 1000, a container 300 wide and a truck 50 wide, the truck moves to 0.2 × 350
                // = 70.
                var vAL = (e.ScrollY / DaScroll.Height) *
                          (ScrollTruckContainer.Width + ScrollTruck.Width);

                ScrollTruck.TranslateTo(vAL, 0, 450);

                _previousScrollPosition = e.ScrollY;
            }
            else
            {
                var vAL = (e.ScrollY / DaScroll.Height) *
                          (ScrollTruckContainer.Width + ScrollTruck.Width);

                ScrollTruck.TranslateTo(vAL, 0, 450);

                // Convert.ToInt16 rounds to the nearest whole number, so a small leftover offset
                // also counts as the top and resets the tracked position.
                if (Convert.ToInt16(e.ScrollY) == 0)
                {
                    _previousScrollPosition = 0;
                }
            }
        }

        /// <summary>
        /// Same as Over_Clicked except that PurchaseDate is left unchanged.
        /// </summary>
        async void Refuse_Clicked(System.Object sender, System.EventArgs e)
        {
            ActionStack.InputTransparent = true;

            _notification.DealState = Enumerator.DealState.Refusé;

            await SetTransportStateIndicator();
            await this.PopIt();
            await this.SaveAndGo();
        }
    }
}
