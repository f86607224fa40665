/*
 * Collects the details of a transport request for a sortie and passes the assembled
 * TransportEntity on to the next page. The constructor seeds the entity with a new id, the
 * sortie's planned loading date and the buyer operator number. It then lists each entry of the
 * sortie's MelrezaList under a thin separator line. Button handlers fill in the loading and
 * destination addresses, the carrier number and the loading date; each writes into the shared
 * _transportEntity and greys the tapped button to show the field is set. Envoyer_Clicked flags
 * missing fields, CheckValues reports the first one, and SelectMethodTransfert is pushed only when
 * nothing is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Views.Pages.Sortie;
using Melreza.Core.Views.Pages.Transport;
using Melreza.Core.Views.Pages.UserFinder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Enumerator = SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.Transport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemandeDeTransport
    {
        /// <summary>
        /// Entries of the sortie's comma-separated MelrezaList, kept in order; each one becomes a
        /// label on the page.
        /// </summary>
        private List<string> _melrezaList;
        private readonly ITransportManager _transportManager;
        /// <summary>
        /// The request being built; the click handlers fill it in, and Envoyer_Clicked validates it
        /// and hands it on.
        /// </summary>
        private TransportEntity _transportEntity;
        public DemandeDeTransport(SortieEntity sortie)
        {
            InitializeComponent();
            NavigationPage.SetTitleIcon(this,"camion_blanc.png");
            Title = "Demande de transport";
            _transportManager = AppContainer.Container.Resolve<ITransportManager>();
            // The loading date starts as the sortie's planned date, so the date checks in
            // Envoyer_Clicked pass unless the user never picks one and the sortie date was the
            // default value.
            _transportEntity = new TransportEntity
            {
                Id = Guid.NewGuid(),
                DateChargement = sortie.DatePrevueDeChargement,
                NumeroOperateurAcheteur = sortie.NumeroOperateurAcheteur
            };
            // MelrezaList is split on commas with nothing trimmed or removed, so an empty string
            // yields one empty row and "a, b" keeps the leading space on "b".
            _melrezaList = sortie.MelrezaList.Split(',').ToList();
            DateChargement.Text = sortie.DatePrevueDeChargement.ToString("dd-MMMM-yyyy");
            foreach (var melreza in _melrezaList)
            {
                var booviNumLabel = new Views.CustomControls.DetailLabel { Text = melreza };
                // A 1-pixel, half-opaque teal BoxView goes above each entry, so every label gets
                // its own separator, including the first.
                MainStackPanel.Children.Add(new BoxView
                {
                    HeightRequest = 1,
                    Opacity = .5,
                    Color = Color.FromHex("008080")
                });
                MainStackPanel.Children.Add(booviNumLabel);
            }
        }
        
        /// <summary>
        /// Leaves the button and the entity unchanged when GetSetAddress returns null, which
        /// happens on cancel or an empty typed address.
        /// </summary>
        public async void AdresseChargement_Clicked(object sender, EventArgs e)
        {
            var addr = await GetSetAddress();
            if (!string.IsNullOrEmpty(addr))
            {
                var butt = (Button) sender;
                butt.BackgroundColor = Color.Gray;
                butt.Text = addr;
                _transportEntity.AdresseChargement = addr;
            }
        }

        /// <summary>
        /// Offers the stored troupeau entries, each shown as "Id Address", plus a first option for
        /// typing a free address. It returns a value to store, or null when the user cancels.
        /// </summary>
        private async Task<string> GetSetAddress()
        {
            var listTmpAddr = (await AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Select(troup => troup.Id+" "+troup.Address).ToList();
            // Inserted at index 0, so the free-entry option is always listed first.
            listTmpAddr.Insert(0, "Entrer une adresse");
            var result = await UserDialogs.Instance.ActionSheetAsync("Adresses",
                AppResources.GenericCancel, null, null, listTmpAddr.ToArray());
            // The sheet returns the text of the chosen item, so this branch means a troupeau entry
            // was picked.
            if (result != AppResources.GenericCancel && result != "Entrer une adresse")
            {
                // Only the part before the first space is kept, which is the troupeau Id. For
                // example, "42 Chemin du Pré" returns "42", and "42" also becomes the button text.
                return result.Split(' ')[0];
            }
            else if (result == "Entrer une adresse")
            {
                var selectedresult = await UserDialogs.Instance.PromptAsync(message: null,
                    title: "Adresse de chargement", okText: AppResources.BoutonOk, cancelText: AppResources.GenericCancel);
                if (selectedresult.Ok)
                {
                    // A blank or whitespace-only entry falls through to null, just as cancelling
                    // does.
                    if (!string.IsNullOrWhiteSpace(selectedresult.Text))
                    {
                        return selectedresult.Text;
                    }
                }
            }

            return null;
        }
        public async void AdresseDestination_Clicked(object sender, EventArgs e)
        {
            var addr = await GetSetAddress();
            if (!string.IsNullOrEmpty(addr))
            {
                var butt = (Button) sender;
                butt.BackgroundColor = Color.Gray;
                butt.Text = addr;
                _transportEntity.AdresseDestination = addr;
            }
        }

        /// <summary>
        /// Offers only favourites whose UserType includes the Transporteur flag. Any exception
        /// during loading or selection is swallowed, and the button stays as it was.
        /// </summary>
        public async void Transporteur_CLicked(object sender, EventArgs e)
        {
            try
            {
                var favsList = (await AppContainer.Container.Resolve<IFavoriManager>().GetAll(false)).Where(fav => fav.UserType.HasFlag(Enumerator.UserType.Transporteur)).ToList();
                // Items are shown as "Id Nom", so that the Id can be split back out when one is
                // chosen.
                var listTmp = favsList.Select(fav => fav.Id.ToString()+" "+ fav.Nom).ToList();
                listTmp.Insert(0, "Ajouter un favori");
                var result = await UserDialogs.Instance.ActionSheetAsync("Mes favoris",
                    AppResources.GenericCancel, null, null, listTmp.ToArray());
                if (result != AppResources.GenericCancel)
                {
                    if (result != "Ajouter un favori")
                    {
                        var butt = (Button) sender;
                        butt.BackgroundColor = Color.Gray;
                        butt.Text = result;
                        // For example, choosing "17 Dupont" stores "17" as the carrier operator
                        // number, while the button shows the full "17 Dupont".
                        _transportEntity.NumeroOperateurTransporteur = result.Split(' ')[0];
                    }
                    else
                    {
                        // Opens the page for adding a Transporteur favourite; nothing is written
                        // to the entity on this path.
                        CreateNewFavori(sender,e);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private async void CreateNewFavori(object sender,EventArgs e)
        {
            await Navigation.PushAsync(new PickAWay(Enumerator.UserType.Transporteur, Enumerator.UserType.Transporteur, false), true);
        }
        /// <summary>
        /// Handles the loading-date button in the same way as DateChargement_CLicked below.
        /// </summary>
        public async void DateDeChargement_CLicked(object sender,EventArgs e)
        {
            var result = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig()
            {
                Title = "Date probable de chargement",
                iOSPickerStyle = iOSPickerStyle.Compact
            });
            if (result.Ok)
            {
                var dateSelected = result.SelectedDate;
                var dateOnly = dateSelected.Date;
                // Compare returns a value of 0 or less when today is on or before the chosen day.
                // If today is the 10th, choosing the 10th or later is accepted, while choosing the
                // 9th gives 1 and shows the alert.
                if (DateTime.Compare(DateTime.Now.Date, dateOnly.Date) <= 0)
                {
                    // The midnight of the chosen day is stored converted to UTC, while the button
                    // shows the local date.
                    _transportEntity.DateChargement = dateOnly.ToUniversalTime();
                    ((Button)sender).Text = dateOnly.ToString("dd-MMMM-yyyy");
                    ((Button)sender).BackgroundColor = Color.Gray;
                }
                else
                {
                    await DisplayAlert("", "Impossible de choisir une date passée!",
                        AppResources.BoutonOk);
                }
            }
        }

        public async void DateChargement_CLicked(object sender, EventArgs e)
        {
            var result = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig()
            {
                Title = "Date probable de chargement",
                iOSPickerStyle = iOSPickerStyle.Compact
            });
            if (result.Ok)
            {
                var dateSelected = result.SelectedDate;
                var dateOnly = dateSelected.Date;
                if (DateTime.Compare(DateTime.Now.Date, dateOnly.Date) <= 0)
                {
                    _transportEntity.DateChargement = dateOnly.ToUniversalTime();
                    ((Button)sender).Text = dateOnly.ToString("dd-MMMM-yyyy");
                    ((Button)sender).BackgroundColor = Color.Gray;
                }
                else
                {
                    await DisplayAlert("", "Impossible de choisir une date passée!",
                        AppResources.BoutonOk);
                }
                
            }
        }

        /// <summary>
        /// Returns to the root of the navigation stack, so the request being built is dropped
        /// without being sent.
        /// </summary>
        public async void Annuler_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// envoi a la page de choix du mode de transport la demande de transport 
        /// </summary>
        public async void Envoyer_Clicked(object sender, EventArgs e)
        {
            // The flag order must match the index checks and messages in CheckValues: loading
            // address, date, carrier, destination address, date.
            var list = new []
            {
                string.IsNullOrWhiteSpace(_transportEntity.AdresseChargement),
                _transportEntity.DateChargement == default(DateTime),
                string.IsNullOrWhiteSpace(_transportEntity.NumeroOperateurTransporteur),
                string.IsNullOrWhiteSpace(_transportEntity.AdresseDestination),
                _transportEntity.DateChargement == default(DateTime)
            };
            // Navigation happens only when CheckValues finds no flag set.
            if (await CheckValues(list))
            {
                await Navigation.PushAsync(new SelectMethodTransfert(_transportEntity));
            }
        }
        /// <summary>
        /// Checks the flags in index order and shows the message for the first flag that is true,
        /// then returns false. It returns true only when every flag is false. An array shorter than
        /// five elements throws, and the catch turns that into false.
        /// </summary>
        private async Task<bool> CheckValues(bool[] errorList)
        {
            try
            {
                if (errorList[0])
                {
                    await DisplayAlert("", "Veuillez entrer une adresse de chargement ", AppResources.BoutonOk);
                    return false;
                }
                
                if (errorList[1])
                {
                    await DisplayAlert("", "Veuillez selectionner une date de chargement", AppResources.BoutonOk);
                    return false;
                }

                if (errorList[2])
                {
                    await DisplayAlert("", "Veuillez selectionner un transporteur", AppResources.BoutonOk);
                    return false;
                }
                
                if (errorList[3])
                {
                    await DisplayAlert("", "Veuillez entrer une adresse de livraison", AppResources.BoutonOk);
                    return false;
                }
                
                if (errorList[4])
                {
                    await DisplayAlert("", "Veuillez selectionner une date de déchargement", AppResources.BoutonOk);
                    return false;
                }
                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
    }
}
