/*
 * Code-behind for a content view with no logic of its own; the constructor only loads the
 * XAML-compiled layout, which defines all of its content.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Helpers;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Deal;
using Melreza.Core.Views.Pages.Deal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlusMenu : ContentView
    {
        public PlusMenu()
        {
            InitializeComponent();
        }
    }
}
