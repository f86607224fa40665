/*
 * Code-behind for a page where the user picks a birth type and is then taken to a detail page for
 * that declaration. The constructor loads the current user and keeps only the herds whose operator
 * number matches that user. Each button click replaces any unfinished last notification with a new
 * one of the chosen type. It then tags that notification with the user as a party and a "DST"
 * facility before pushing `BirthDeclarationDetail` with the whole shared list.
 */
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Notification;
using Melreza.Core.Models.Notification.SubEntity;
using Melreza.Core.Views.CustomControls;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Melreza.Core.Views.Pages.Birth
{
    public partial class BirthDeclaration : ContentPage
    {
        private Enumerator.TypeNaissance _typeDeNaissance;
        private List<AnimalNotification> _notificationList;
        private IUserManager _userManager;
        private UserEntity _me;
        private readonly List<TroupeauEntity> _userTroupeau;

        public BirthDeclaration()
        {
            InitializeComponent();
            // Init the text inside our componant
            this.InitVisual();
            Icon = "naissance_blanc.png";
            _notificationList = new List<AnimalNotification>();
            _userManager = AppContainer.Container.Resolve<IUserManager>();
            // Blocks until the user is loaded, because the herd filter on the next lines reads
            // `_me.Numero_Operateur`.
            _me = Task.Run(() => _userManager.GetUser("CurrentUser")).Result;

            var troupeauManager = AppContainer.Container.Resolve<ITroupeauManager>();
            _userTroupeau = Task.Run(() => troupeauManager.GetAll()).Result.Where(troupeau => troupeau.NumeroOperateur == _me.Numero_Operateur).ToList();

            // Highlights the first button in the layout at start, although `_typeDeNaissance`
            // keeps its default value until a click.
            MakeItAppearSelected((Button)Container.Children[0]);
        }

        /// <summary>
        /// `this()` runs first and does all the loading, so this constructor only swaps in the
        /// caller's list, or an empty one when it is null.
        /// </summary>
        public BirthDeclaration(List<AnimalNotification> notification = null) : this()
        {
            if (notification == null)
            {
                _notificationList = new List<AnimalNotification>();
                return;
            }
            _notificationList = notification;
        }

        private void InitVisual()
        {
            btnNaissanceNormal.Text = AppResources.BoutonNaissanceNormale;
            btnNaissanceAvorton.Text = AppResources.BoutonAvorton;
            btnNaissanceMort.Text = AppResources.BoutonMortNeBoucle;
        }

        private async void Click(object sender, EventArgs evt)
        {
            try
            {
                // Makes every button in the clicked button's layout ignore input while the awaits
                // below run, so a second tap cannot start another pass. The `finally` block undoes
                // this through `Container`.
                foreach (var button in ((StackLayout)((Button)sender).Parent).Children)
                {
                    ((Button)button).InputTransparent = true;
                }

                // If the last notification is not valid, picking a type again replaces that
                // unfinished entry instead of adding a second one.
                if (_notificationList.Any() && _notificationList.Any() && !_notificationList.Last().IsValid)
                {
                    _notificationList.Remove(_notificationList.Last());
                }

                MakeItAppearSelected((Button)sender);
                // The button's `ClassId` must match a `TypeNaissance` member name. Otherwise
                // `Enum.Parse` throws, and the catch below logs the error without navigating.
                _typeDeNaissance = (Enumerator.TypeNaissance)Enum.Parse(typeof(Enumerator.TypeNaissance), ((DefaultButton)sender).ClassId);
                _notificationList.Add(new AnimalNotification() { TypeNaissance = _typeDeNaissance });
                _notificationList.Last().PartyList.Add(new Core.Models.Notification.SubEntity.Party()
                {
                    NPTP_CDE = "RSP",
                    CDE = _me.Numero_Operateur
                });

                // The facility is chosen from the first facility of the first notification if it
                // has one, else from the only herd, else from a herd the user picks. If the user
                // cancels or has no herd, the page still navigates with no "DST" facility.
                if (_notificationList.Any() && _notificationList.First().FacilityList.Any())
                {
                    AddOrReplaceFacilty("DST", _notificationList.First().FacilityList.First().SNUN_CDE);
                }
                else if (_userTroupeau.Count == 1)
                {
                    AddOrReplaceFacilty("DST", _userTroupeau[0].Id);
                }
                else if (_userTroupeau.Count > 1)
                {
                    var result = await UserDialogs.Instance.ActionSheetAsync(AppResources.AlertPickOriginTroupeau, AppResources.GenericCancel, null, null, _userTroupeau.Select(tr => tr.Id).ToArray());
                    if (result != AppResources.GenericCancel)
                    {
                        AddOrReplaceFacilty("DST", result);
                    }
                }
                else
                {
                    await DisplayAlert("", AppResources.AlertNoTroupeau, AppResources.BoutonOk);
                }

                await Navigation.PushAsync(new BirthDeclarationDetail(_notificationList));
            }
            catch (Exception exc)
            {
               await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exc);
            }
            finally
            {
                foreach (var button in Container.Children)
                {
                    ((Button)button).InputTransparent = false;
                }
            }
        }

        private void AddOrReplaceFacilty(string facilityType, string result)
        {
            string facilityID = result;
            if (result.Contains("-"))
            {
                // A value containing "-" loses its last five characters for the ID. For example,
                // "AB123-0001" gives "AB123", while `SNUN_CDE` keeps the full string.
                facilityID = result.Substring(0, result.Length - 5);
            }
            // The facility is only ever looked up on the last notification, the one this click
            // just added.
            var facility = _notificationList.Last().FacilityList.Find(fc => fc.NFTP_CDE == facilityType);

            if (facility == null)
            {
                _notificationList.Last().FacilityList.Add(new Facility()
                {
                    Id = Guid.NewGuid(),
                    NFTP_CDE = facilityType,
                    CDE = facilityID,
                    SNUN_CDE = result,
                    FALO_REF_NBR = facilityID.Substring(2)
                });
            }
            else
            {
                facility.CDE = facilityID;
                facility.SNUN_CDE = result;
            }
        }

        private void MakeItAppearSelected(Button buttonInQuestion)
        {
            buttonInQuestion.BorderColor = Theme.Blue;
            buttonInQuestion.TextColor = Theme.Blue;
            buttonInQuestion.BorderWidth = 2;
            buttonInQuestion.FontAttributes = FontAttributes.Bold;
            // Every child of `Container` is cast to `Button`, so any other kind of child would
            // throw here. Buttons that share the selected button's `ClassId` keep the selected
            // style.
            foreach (Button but in Container.Children.Where(but => but.ClassId != buttonInQuestion.ClassId))
            {
                but.BorderColor = Color.Black;
                but.TextColor = Color.Black;
                but.BorderWidth = 1;
                but.FontAttributes = FontAttributes.None;
            }
        }
    }
}
