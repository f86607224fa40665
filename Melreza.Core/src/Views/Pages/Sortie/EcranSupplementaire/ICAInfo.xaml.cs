/*
 * Builds a page where the user declares one or more treatments for the animals of a food-chain
 * notification. Each treatment is a foldable panel holding one switch per animal and four buttons
 * for medicine, start date, end date and waiting period. Every panel, button and switch carries
 * its Treatment's Guid in ClassId, with the switches adding the animal reference. The handlers
 * parse that value back to find and update the Treatment in _listICA, then turn the panel border
 * green once the treatment reports itself complete and valid. The next button checks every
 * treatment, stores the list on the notification and pushes one of two pages, chosen by a flag on
 * the current user.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Views.CustomControls;
using Melreza.Core.Views.Pages.Sortie.EcranSupplementaire;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Sortie.EcranSupplementaire
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ICAInfo : ContentPage
    {
        /// <summary>
        /// Treatments in the order their panels were added; handlers reach them by Guid or by the
        /// index from GetTreatmentId, and deleting a panel removes its entry.
        /// </summary>
        private List<Treatment> _listICA;
        /// <summary>
        /// Supplies the animals listed in each panel and, when moving on, receives the treatment
        /// list.
        /// </summary>
        private FoodChainNotification _notification;
        private readonly IMedicamentManager _medicamentManager;
        private readonly IFoodChainNotificationManager _foodChainNotificationManager;
        private Enumerator.NotificationType _typeDeSortie;
        private TroupeauEntity _troupeau;

        public ICAInfo(FoodChainNotification notification, TroupeauEntity troupeauEntity, Enumerator.NotificationType typeDeSortie)
        {
            // Managers are resolved from the app container rather than passed in, so they must be
            // registered before the page is built.
            _medicamentManager = AppContainer.Container.Resolve<IMedicamentManager>();
            _foodChainNotificationManager = AppContainer.Container.Resolve<IFoodChainNotificationManager>();
            
            Title = AppResources.MenuFormulairesICA;
            
            _notification = notification;
            _listICA = new List<Treatment>();
            
            InitializeComponent();
            InitVisual();

            _troupeau = troupeauEntity;
            _typeDeSortie = typeDeSortie;

            // On Android MedBar's background is set to white; other platforms keep the XAML value.
            if (Device.RuntimePlatform == "Android")
            {
                MedBar.BackgroundColor = Color.White;
            }

            // Runs after InitializeComponent so Container and DaScroll exist, and after
            // _notification is set because ListMelrezaSwitch reads its animals; the page therefore
            // opens with one empty panel.
            AddTreatment_Clicked(null, null);
        }

        private void InitVisual()
        {
            Suivant.Text = AppResources.GenericSuivant;
            AddTreatment.Text = AppResources.LabelDeclarerUnICA;
        }

        /// <summary>
        /// Creates a Treatment, appends it to _listICA and builds its panel: the check-all label,
        /// one row per animal, a separator and four buttons. Each button's ClassId is the
        /// treatment's Guid as a string, which GetTreatmentId parses back to find the entry.
        /// </summary>
        public void AddTreatment_Clicked(object sender, EventArgs e)
        {
            var treatment = new Treatment();

            _listICA.Add(treatment);

            var clickablePanel = new FoldableButton("fold.png", "Déclaration ICA", true, _listICA.Last().Id);
            clickablePanel.SupprimerAddEventHandler(Supprimer_ClickedAsync);
            clickablePanel.Add(ListMelrezaSwitch(_listICA.Last().Id));
            clickablePanel.Add(new BoxView {HeightRequest = 1, Color = Theme.Green});

            var medicBtn = new DefaultButton
            {
                HeightRequest = 70,
                Text = "Médicament",
                Image = "medic.png",
                ClassId = treatment.Id.ToString()
            };
            medicBtn.Clicked += ButtonMedicament_Clicked;

            var debutBtn = new DefaultButton
            {
                HeightRequest = 70,
                Text = "Début du traitement",
                Image = "date.png",
                ClassId = treatment.Id.ToString()
            };
            debutBtn.Clicked += ButtonDebutTraitement_Clicked;

            var finBtn = new DefaultButton
            {
                HeightRequest = 70,
                Text = "Fin du traitement",
                Image = "date.png",
                ClassId = treatment.Id.ToString()
            };
            finBtn.Clicked += ButtonfinTraitement_Clicked;

            var periodBtn = new DefaultButton
            {
                HeightRequest = 70,
                Text = "Periode d'attente",
                Image = "date_wait.png",
                ClassId = treatment.Id.ToString()
            };
            periodBtn.Clicked += ButtonPeriodeAttente_Clicked;

            clickablePanel.Add(
                new List<View>()
                {
                    medicBtn,
                    debutBtn,
                    finBtn,
                    periodBtn
                });

            // FoldUnfoldIt is called on every panel already present before the new one is
            // appended, so existing panels toggle their fold state each time a treatment is added.
            foreach (var button in Container.Children.Where(c => c is FoldableButton))
            {
                ((FoldableButton) button).FoldUnfoldIt();
            }
            
            Container.Children.Add(clickablePanel);
            // Scrolls to the panel just appended, which is the last child of Container.
            DaScroll.ScrollToAsync(Container.Children.Last(), ScrollToPosition.MakeVisible, true);
        }
        
        /// <summary>
        /// Called by the button handlers after they change a field. Finds the panel whose ObjectId
        /// equals the treatment's Id and turns its border green once AreInfoCompleteNValid holds;
        /// nothing here turns it back, and any failure is posted to the exception service instead
        /// of thrown.
        /// </summary>
        private async void Treatment_PropertyChangedAsync(object sender)
        {
            try
            {
                var treatment = (Treatment) sender;

                if (treatment.AreInfoCompleteNValid())
                {
                    var button = (FoldableButton) Container.Children.FirstOrDefault(fol => fol is FoldableButton && ((FoldableButton) fol).ObjectId == treatment.Id);
                    button.UpdateBorderColor(Theme.Green);
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Asks for a whole number; cancelling or text that does not parse as an int leaves the
        /// treatment unchanged. The parsed value goes to WAI_PER and the button shows the typed
        /// text.
        /// </summary>
        private async void ButtonPeriodeAttente_Clicked(object sender, EventArgs e)
        {
            var result = await UserDialogs.Instance.PromptAsync("",
                okText: AppResources.BoutonOk,
                cancelText: AppResources.GenericCancel,
                inputType: Acr.UserDialogs.InputType.Number);
            if (result.Ok)
            {
                if (int.TryParse(result.Text, out int numeric))
                {
                    var treatmentId = GetTreatmentId(sender);
                    _listICA[treatmentId].WAI_PER = numeric;
                    UpdateButton(sender, result.Text);
                    Treatment_PropertyChangedAsync(_listICA[treatmentId]);
                }
            }
        }

        /// <summary>
        /// Parses the sender's ClassId as a Guid and returns the index of the matching treatment in
        /// _listICA; with no match FirstOrDefault yields null and IndexOf returns -1.
        /// </summary>
        private int GetTreatmentId(object sender)
        {
            return _listICA.IndexOf(_listICA.FirstOrDefault(i => i.Id == (Guid.Parse(((View) sender).ClassId))));
        }

        /// <summary>
        /// Stores the picked day, with the time dropped by .Date, in TMT_DTE_TO; the button shows
        /// it as two-digit day, full month name in the current culture and four-digit year.
        /// </summary>
        private async void ButtonfinTraitement_Clicked(object sender, EventArgs e)
        {
            var result = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig{
                Title = "",
                iOSPickerStyle = iOSPickerStyle.Compact
            });

            if (result.Ok)
            {
                var date = result.SelectedDate.Date;
                var treatmentId = GetTreatmentId(sender);
                _listICA[treatmentId].TMT_DTE_TO = date;
                UpdateButton(sender, date.ToString("dd-MMMM-yyyy"));
                Treatment_PropertyChangedAsync(_listICA[treatmentId]);
            }
        }

        /// <summary>
        /// Same flow as the end-date handler, writing the day to TMT_DTE_FRM.
        /// </summary>
        private async void ButtonDebutTraitement_Clicked(object sender, EventArgs e)
        {
            var result = await UserDialogs.Instance.DatePromptAsync(new DatePromptConfig{
                Title = "",
                iOSPickerStyle = iOSPickerStyle.Compact
            });

            if (result.Ok)
            {
                var date = result.SelectedDate.Date;
                var treatmentId = GetTreatmentId(sender);
                _listICA[treatmentId].TMT_DTE_FRM = date;
                UpdateButton(sender, date.ToString("dd-MMMM-yyyy"));
                Treatment_PropertyChangedAsync(_listICA[treatmentId]);
            }
        }

        /// <summary>
        /// Searches medicines by name once at least three characters are typed (Length &gt; 2).
        /// Results are grouped by Nom and the first of each group kept, so hits named A, A, B give
        /// the list [A, B]. A single result is taken directly, several open an action sheet, and
        /// cancelling that sheet leaves the treatment unchanged.
        /// </summary>
        private async void ButtonMedicament_Clicked(object sender, EventArgs e)
        {
            try
            {
                var result = await UserDialogs.Instance.PromptAsync("Rechercher un medicament 3 characteres minimum",
                    okText: AppResources.BoutonOk,
                    cancelText: AppResources.GenericCancel,
                    inputType: Acr.UserDialogs.InputType.Name
                    );
                if(result.Ok && result.Text.Length > 2)
                {
                    // The loader is hidden before the action sheet so the sheet can be used; the
                    // HideLoading in finally covers every exit path.
                    using(var loader = UserDialogs.Instance.Loading(AppResources.AlertPleaseWait, ()=>{}, AppResources.GenericCancel))
                    {
                        var listMedicSearch =  await _medicamentManager.Search(result.Text);
                        var medicList = listMedicSearch.GroupBy(md=>md.Nom).Select(md=>md.First()).ToList();
                        if(medicList.Count() >= 1)
                        {
                            var medicament = medicList[0];
                            if(medicList.Count() > 1)
                            {
                                loader.Hide();
                                var userMedicSelect= await UserDialogs.Instance.ActionSheetAsync("", AppResources.GenericCancel, null, null, medicList.Select(m=>m.Nom).ToArray());
                                if(userMedicSelect!=AppResources.GenericCancel)
                                {
                                    medicament=medicList.FirstOrDefault(med => med.Nom == userMedicSelect);
                                }
                                else return;
                            }
                            var treatmentId = GetTreatmentId(sender);
                            _listICA[treatmentId].MEDC_ID = medicament.Id;
                            UpdateButton(sender, medicament.Nom);
                            Treatment_PropertyChangedAsync(_listICA[treatmentId]);
                        }
                    }
                }
                else
                {
                    // Reached when the prompt is cancelled or the text has fewer than three
                    // characters; an empty search result falls through without this alert.
                    await UserDialogs.Instance.AlertAsync("Pas de médicament trouvé");
                }
            }
            catch(Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Builds the panel's content: a tap label that flips all switches, then one row per
        /// notification animal with its reference and a switch. Animals join the treatment's
        /// AnimalList only through these switches' Toggled events.
        /// </summary>
        public List<View> ListMelrezaSwitch(Guid treatmentId)
        {
            List<View> views = new List<View>();

            var checkUncheckAll = new DetailLabel {Text = "Cocher/décocher tout", TextColor = Theme.Blue};
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TapCheckUncheckAll_TappedAsync;
            checkUncheckAll.GestureRecognizers.Add(tapGesture);
            views.Add(checkUncheckAll);
          
            foreach(var animal in _notification.AnimalList)
            {
                var stack = new StackLayout
                {
                    Padding = 5,
                    Orientation = StackOrientation.Horizontal
                };

                stack.Children.Add(new DetailLabel { Text = animal.REF_NBR, TextColor = Theme.Blue });

                // ClassId joins the treatment Guid and the animal reference with ';';
                // MelrezaSwitch_Toggled splits on that separator.
                var isConcerned = new Switch
                {
                    Scale = 1.2,
                    VerticalOptions = new LayoutOptions(LayoutAlignment.Center, false),
                    HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true),
                    ClassId = treatmentId + ";" + animal.REF_NBR
                };
                isConcerned.Toggled += MelrezaSwitch_Toggled;
                stack.Children.Add(isConcerned);
                views.Add(stack);
            }
            return views;
        }
        
        /// <summary>
        /// The first switch found decides the new state for all rows: its state is inverted and
        /// applied everywhere. With rows off, on, off the first is off, so all become on; with rows
        /// on, off all become off. Each switch whose state changes raises Toggled, which updates
        /// the treatment's AnimalList.
        /// </summary>
        private async void TapCheckUncheckAll_TappedAsync(object sender, EventArgs e)  // lgtm [cs/async-void]
        {
            try
            {
                bool? isNotToggled = null; // done like this in case a block of layout is empty to get allways the same toggle state
                // Walks the label's parent layout; only StackLayout children count as rows, and
                // the break stops at the first switch in each row.
                foreach(View parentView in ((StackLayout)((View)sender).Parent).Children)
                {
                    if (parentView is StackLayout layout)
                    {
                        foreach(View children in layout.Children)
                        {
                            if(children is Switch currentSwitch)
                            {
                                if (!isNotToggled.HasValue)
                                {
                                    isNotToggled = !currentSwitch.IsToggled;
                                }

                                currentSwitch.IsToggled = isNotToggled.Value;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }
        /// <summary>
        /// Adds the animal to, or removes it from, the matching treatment's AnimalList according to
        /// the new switch state; a first part that does not parse as a Guid skips the update.
        /// </summary>
        private void MelrezaSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            Switch current = (Switch)sender;
            // ClassId is "treatmentGuid;REF_NBR", built in ListMelrezaSwitch; index 0 is the
            // treatment id and index 1 the animal reference.
            var splittedClassId = current.ClassId.Split(';');
            if (!string.IsNullOrWhiteSpace(current.ClassId) && Guid.TryParse(splittedClassId[0], out var icaId))
            {
                var animal = _notification.AnimalList.FirstOrDefault(an => an.REF_NBR == splittedClassId[1]);
                var ica = _listICA.FirstOrDefault(ic => ic.Id == icaId);
                if (current.IsToggled)
                {
                    ica.AnimalList.Add(animal);
                }
                else
                {
                    ica.AnimalList.Remove(animal);
                }
            }
        }
        /// <summary>
        /// The delete image's ClassId holds the treatment Guid, which is matched against each
        /// panel's ObjectId. The panel leaves Container and its Treatment leaves _listICA, keeping
        /// the two in step; a parse failure is posted rather than thrown.
        /// </summary>
        private async void Supprimer_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                var img = (Image)sender;
                var imgGuid = Guid.Parse(img.ClassId);
                var control =
                    Container.Children.Where(vie => vie is FoldableButton)
                        .FirstOrDefault(fol => ((FoldableButton) fol).ObjectId == imgGuid);
                Container.Children.Remove(control);
                var treatment = _listICA.FirstOrDefault(ica => ica.Id == imgGuid);
                _listICA.Remove(treatment);
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }
        private async void Suivant_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                // isValid blocks navigation; incomplete treatments do not move on.
                var isValid = true;
                // The &= operator, unlike &&, still calls AreInfoCompleteNValid on every
                // treatment. With no treatments left isValid stays true and an empty list is
                // stored on the notification.
                foreach (var ica in _listICA)
                {
                    isValid &= ica.AreInfoCompleteNValid();
                }
                if (!isValid)
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppResources.NaiccanceCheckMissingInformation);
                    return;
                }
                // The notification takes the page's own list, so later pages work with these same
                // Treatment objects.
                _notification.TreatmentList = _listICA;
                if (await IVeChosenToShowThisScreen())
                {
                    await Navigation.PushAsync(new SortieInfoComplementaire(_troupeau, _notification, _typeDeSortie));
                }
                else
                {
                    await Navigation.PushAsync(new Summary(_notification, true));
                }
            }
            catch (Exception ex)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
       

        /// <summary>
        /// Reads the WantsComplementaryScreen flag of the user stored under the key CurrentUser.
        /// True sends the flow to SortieInfoComplementaire and false goes straight to Summary.
        /// </summary>
        private async Task<bool> IVeChosenToShowThisScreen()
        {
            var user = await AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser");
            return user.WantsComplementaryScreen;
        }

        private void ProcessICA()
        {
            UserDialogs.Instance.AlertAsync("all info are valid");
        }

        /// <summary>
        /// Shows the chosen value on the button and marks it blue. If sender is not a DefaultButton
        /// the cast fails and the exception is posted.
        /// </summary>
        private void UpdateButton(object sender, string result)
        {
            try
            {
                var btn = (DefaultButton) sender;
                btn.Text = result;
                btn.TextColor = Theme.Blue;
                btn.BorderColor = Theme.Blue;
            }
            catch (Exception ex)
            {
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }
    }
}
