/*
 * Builds the current user's profile page. The constructor blocks while it loads the user, the
 * database info, the herds and, for transporter managers, the vehicles, all through managers
 * resolved from the container. It then fills the fixed labels and appends rows to _container. Each
 * herd and each vehicle becomes a group of DetailLabels, with a thin orange separator between
 * items. Tapping the language label or its image opens SettingPage and starts its language switch
 * straight away.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Views.CustomControls;
using System;
using System.Threading.Tasks;
using SyneRex.CoreShared.Models;
using System.Linq;
using Melreza.Core.Localisation;
using SyneRex.CoreShared.Common.Constant;
using System.Collections.Generic;
using SyneRex.CoreShared.Data;
using DataBaseInfoEntity = SyneRex.CoreShared.Data.DataBaseInfoEntity;
using Melreza.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SyneRex.CoreShared.Common.Enum.Enumerator;

namespace Melreza.Core.Views.Pages.MenuPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profil : ContentPage
    {
        UserEntity _user;

        public Profil()
        {
            InitializeComponent();

            Title = AppResources.MenuMonProfil;
            // Task.Run(...).Result runs the lookup on the thread pool and blocks the constructor
            // until it finishes, so the labels below can read _user directly. A failure surfaces
            // here wrapped in an AggregateException.
            _user = Task.Run(() => AppContainer.Container.Resolve<IUserManager>().GetUser("CurrentUser")).Result;
            DataBaseInfoEntity dataBaseInfoManager = Task.Run( () => AppContainer.Container.Resolve<IDataBaseInfoManager>().Get("onlyone")).Result;

            Version.Text = $"{AppResources.LabelAppVersion} {AppContainer.Container.Resolve<IBuildNumberProvider>().GetBuildVersion()} - DB {dataBaseInfoManager.Version}";
            NumeroOperateur.Text = AppResources.LabelNumeroOperateur + " " + _user.Numero_Operateur + " " + _user.Username;
            Operations.Text = AppResources.LabelNombreOperation + " " + _user.OperationCounter.ToString();
            UserType.Text = _user.ComprehensiveUserType();
            Langue.Text = AppResources.LabelLangue + " " + _user.ComprehensiveLangue();
            // The image file name is the language text with ".png" added, so a language text X
            // loads "X.png".
            LangueImage.Source = _user.ComprehensiveLangue() + ".png";

            // Both the image and the label get this one recognizer, so a tap on either runs the
            // same handler.
            TapGestureRecognizer LangueTap = new TapGestureRecognizer();
            LangueTap.Tapped += SwitchLanguage_Clicked;
            LangueImage.GestureRecognizers.Add(LangueTap);
            Langue.GestureRecognizers.Add(LangueTap);

            ImageHeader.Source = "fermier.png";
            NavigationPage.SetTitleIcon(this, "fermier_blanc.png");

            // Every herd is fetched and then filtered in memory, keeping only those whose
            // NumeroOperateur equals the user's operator number.
            List<TroupeauEntity> troupeaux = Task.Run( () => AppContainer.Container.Resolve<ITroupeauManager>().GetAll()).Result.Where(t => t.NumeroOperateur == _user.Numero_Operateur).ToList();
            foreach(TroupeauEntity t in troupeaux)
            {
                _container.Children.Add(new DetailLabel
                {
                    Text = t.Id,
                    TextColor = Color.Black,
                });
                _container.Children.Add(new DetailLabel
                {
                    Text = t.Address,
                    TextColor = Color.DarkGray,
                });
                // The animal count line appears only for a positive count. A herd with zero
                // animals shows just its Id and Address.
                if (t.AnimalCount > 0)
                {
                    _container.Children.Add(new DetailLabel
                    {
                        Text = $"{AppResources.LabelNombreAnimaux} {t.AnimalCount}",
                        TextColor = Color.Black,
                    });
                }
                // Leaving out the separator after the last herd means the lines only ever sit
                // between herds. One herd gives no line, three herds give two.
                if (t != troupeaux.Last())
                {
                    _container.Children.Add(new BoxView
                    {
                        HeightRequest = 1,
                        Color = Constant.ColorMelrezaOrange
                    });
                }
            }

            // HasFlag also matches user types that combine TransporterManager with other flags.
            if(_user.UserType.HasFlag(SyneRex.CoreShared.Common.Enum.Enumerator.UserType.TransporterManager))
            {
                List<VehiculeEntity> vehicules = Task.Run(() => AppContainer.Container.Resolve<IVehiculeManager>().GetAll(false)).Result.Where(t => t.User_NumeroOperateur == _user.Numero_Operateur).ToList();
                foreach (VehiculeEntity v in vehicules)
                {
                    _container.Children.Add(new DetailLabel
                    {
                        Text = v.LicencePlate,
                        TextColor = Color.Black,
                    });
                    // Each vehicle shows three rows: its plate, a gray caption, then the text of
                    // its last cleaning date.
                    _container.Children.Add(new DetailLabel
                    {
                        Text = AppResources.LabelDernierNettoyage,
                        TextColor = Color.Gray,
                    });
                    _container.Children.Add(new DetailLabel
                    {
                        Text = v.ComprehensiveDateDernierNettoyage(),
                        TextColor = Color.Black,
                    });
                    if (v != vehicules.Last())
                    {
                        _container.Children.Add(new BoxView
                        {
                            HeightRequest = 1,
                            Color = Constant.ColorMelrezaOrange
                        });
                    }
                }
            }

        }

        private async void SwitchLanguage_Clicked(object sender, EventArgs e)
        {
            var settingPage = new SettingPage();
            await Navigation.PushAsync(settingPage, true);
            // The handler is called only after the push has been awaited, so the language switch
            // runs while SettingPage is already on the navigation stack.
            settingPage.SwitchLanguage_Clicked(null, new EventArgs());
        }
    }
}
