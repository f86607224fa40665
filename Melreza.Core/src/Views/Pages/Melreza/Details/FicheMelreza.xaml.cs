/*
 * Shows one Melreza entity as a tabbed page with General, Status and Qr tabs, fetching it by id
 * first when only an id is given.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Melreza.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FicheMelreza : TabbedPage
    {
        MelrezaEntity _melreza;

        /// <summary>
        /// Resolves the manager from the container, runs Get on a thread-pool task and blocks until
        /// it returns.
        /// </summary>
        public FicheMelreza(string id) : this(Task.Run(async () => await SyneRex.CoreShared.DependencyInjection.AppContainer.Container.Resolve<IMelrezaManager>().Get(id)).Result) { }

        /// <summary>
        /// melreza must not be null, since its Id becomes the title.
        /// </summary>
        public FicheMelreza(MelrezaEntity melreza)
        {
            SetDynamicResource(BarBackgroundColorProperty, "PageBackgroundColor");
            InitializeComponent();

            _melreza = melreza;

            Title = _melreza.Id;

            Children.Add(new General(_melreza));
            Children.Add(new Status(_melreza.Status, _melreza.Id));
            Children.Add(new Qr(_melreza));

            // Runs only after all three tabs are added.
            UserDialogs.Instance.HideLoading();
        }
    }
}
