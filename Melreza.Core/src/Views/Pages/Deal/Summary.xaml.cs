using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Deal;
using Melreza.Core.Views.Control;
using Melreza.Core.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Deal
{
    /// <summary>
    /// Shows one sale or purchase. Opened with canAct true (from the deal forms or a deal QR
    /// scan), it lets the author send the deal, and the other party accept or refuse it; opened
    /// from the lists, it only shows the deal.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Summary : ContentPage
    {
        private DealEntity _notification;
        private IDealManager _dealManager;
        private bool _isDone;

        /// <summary>
        /// Turns true when the page leaves the screen; listeners then reload their lists.
        /// </summary>
        public bool IsDone
        {
            get => _isDone;
            set
            {
                _isDone = value;
                OnPropertyChanged();
            }
        }

        public Summary(DealEntity notification, bool canAct, Enumerator.DealType dealType)
        {
            InitializeComponent();
            _notification = notification;
            _dealManager = AppContainer.Container.Resolve<IDealManager>();

            var me = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;

            // A deal just composed in a form has no type yet: the form gives it.
            if (_notification.DealType == 0)
            {
                _notification.DealType = dealType;
            }

            // A concluded or refused deal takes no further action.
            bool isOpen = _notification.DealState != Enumerator.DealState.Concrétisée && _notification.DealState != Enumerator.DealState.Refusé;
            bool isAuthor = _notification.AuthorId == me?.Numero_Operateur;

            Send.IsVisible = canAct && isOpen && isAuthor;
            Accept.IsVisible = Refuse.IsVisible = canAct && isOpen && !isAuthor;
            ActionStack.IsVisible = Send.IsVisible || Accept.IsVisible;

            Init();
            SetStateIndicator();
        }

        private void Init()
        {
            // The operation number row stays hidden unless the deal has a positive id.
            if (_notification.IntegerId > 0)
            {
                ContainerDetailsNumeroOperation.IsVisible = true;
                NumeroOperation.Text = _notification.IntegerId.ToString();
            }

            DateDeal.Text = _notification.SaleDate.ToString("dddd dd-MMMM-yyyy HH:mm");
            Origin.Text = (_notification.Seller?.Nom ?? _notification.SellerFacilityId) + " " + _notification.Seller?.NumeroOperateur;
            Destination.Text = (_notification.Buyer?.Nom ?? _notification.BuyerFacilityId) + " " + _notification.Buyer?.NumeroOperateur;
            Prix.Text = $"{_notification.Price} €";

            foreach (var melreza in _notification.AnimalList.Where(m => m != null))
            {
                var foldableBtn = new FoldableButton(melreza, false);
                foldableBtn.Add(new DetailLabel { Text = $"{melreza.GetShortBirthAndAge()} - {melreza.SexeSymbol()}", HorizontalOptions = LayoutOptions.FillAndExpand });
                foldableBtn.Add(new PriceTag
                {
                    MelrezaId = melreza.Id,
                    Price = _notification.DealMelrezaList.FirstOrDefault(b => b.MelrezaId == melreza.Id)?.Price ?? 0
                });

                ContainerMelrezaSource.Children.Add(foldableBtn);
            }
        }

        private void SetStateIndicator()
        {
            _notification.SetSateVisualAsset(out var color, out var image, out var text);

            StateLabel.Text = text ?? "";
            StateLabel.TextColor = color;
            StateUnderline.Color = color;
            StateIcon.Source = image;
        }

        /// <summary>
        /// Saves the deal for upload and pushes it; the toast shows only when both succeed.
        /// </summary>
        private async Task SaveAndGo()
        {
            ActionStack.InputTransparent = true;
            _notification.AnimalCount = _notification.AnimalList.Count();

            var answer = await _dealManager.InsertOrUpdate(_notification) & await _dealManager.Push();

            if (answer)
            {
                UserDialogs.Instance.Toast(AppResources.LabelSynchronisationComplete, new TimeSpan(0, 0, 5));
            }

            SetStateIndicator();
        }

        protected override void OnDisappearing()
        {
            IsDone = true;
            base.OnDisappearing();
        }

        private async void Send_Clicked(object sender, EventArgs e)
        {
            await SaveAndGo();
            // The form behind is done with: back to the start.
            await Navigation.PopToRootAsync(true);
        }

        private async void Accept_Clicked(object sender, EventArgs e)
        {
            _notification.PurchaseDate = DateTime.Now;
            _notification.DealState = Enumerator.DealState.Concrétisée;

            await SaveAndGo();
            await Navigation.PopAsync(true);
        }

        private async void Refuse_Clicked(object sender, EventArgs e)
        {
            _notification.DealState = Enumerator.DealState.Refusé;

            await SaveAndGo();
            await Navigation.PopAsync(true);
        }
    }
}
