/*
 * Shows each archived sortie as a button and opens a detail page for the one tapped. The
 * constructor loads every sortie, keeps only those in the Archived state and adds one labelled
 * button per sortie to MainStackPanel. The click handler recovers the sortie from the tapped
 * button and pushes the detail page.
 */
using System.Linq;

using Autofac;

using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Common.Enum;

using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Melreza.Core.Views.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ArchiveTabbedPage : ContentPage
  {
    private readonly ISortieManager _sortieManager;
    private readonly System.Collections.Generic.List<SortieEntity> _sortieList;

    public ArchiveTabbedPage()
    {
      InitializeComponent();
      Xamarin.Forms.NavigationPage.SetTitleIcon(this, "entree.png");
      Title = "Archives";

      _sortieManager = AppContainer.Container.Resolve<ISortieManager>();

      // Blocks the constructor until the load finishes; running it through Task.Run keeps the
      // await off the UI context, so waiting on Result does not deadlock.
      _sortieList = System.Threading.Tasks.Task.Run(async () => (await _sortieManager.GetAll(false)).Where(sortie => sortie.State == Enumerator.State.Archived)).Result.ToList();

      foreach (var sortie in _sortieList)
      {
        // Split(',') gives at least one element, so an empty MelrezaList still reads "1 bovins".
        var button = new DefaultButtonTyped<SortieEntity>(sortie)
        {
          Text = "Acheteur: " + sortie.NumeroOperateurAcheteur
            + " Vendeur: " + sortie.NumeroOperateurVendeur
            + " le " + sortie.DateDeDeclaration.ToString("dd-MM-yyyy")
            + " " + sortie.MelrezaList.Split(',').Count().ToString() + " bovins"
        };

        button.Clicked += Button_Clicked;

        MainStackPanel.Children.Add(button);
      }
    }

    private void Button_Clicked(object sender, System.EventArgs e)
    {
      // The cast holds because this handler is only attached to the typed buttons built in the
      // constructor.
      var button = (DefaultButtonTyped<SortieEntity>)sender;
      Navigation.PushAsync(new EntreeSortieDetails(button.Object, true));
    }
  }
}
