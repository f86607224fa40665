/*
 * Builds a tabbed page titled Reception with a title icon, and on construction starts a background
 * download through the ISortieManager resolved from the container.
 */
using System;
using Autofac;
using Melreza.Core.BU.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyneRex.CoreShared.DependencyInjection;
using System.Threading.Tasks;

namespace Melreza.Core.Views.Pages.Entree
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPageOperationEntree : TabbedPage
    {
        public TabbedPageOperationEntree()
        {
            InitializeComponent();
            NavigationPage.SetTitleIcon(this, "acheter_blanc.png");
            Title = "Reception";
            // Not awaited, so the constructor returns at once and the download's result is
            // dropped.
            Task.Run(async () =>
            {
                return await AppContainer.Container.Resolve<ISortieManager>().Download();
            });

        }
    }
}
