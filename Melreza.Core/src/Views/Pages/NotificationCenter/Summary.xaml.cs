/*
 * Code-behind for a XAML-compiled content view that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.NotificationCenter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Summary : ContentView
	{
		public Summary()
		{
			// Builds the elements declared in the XAML; named elements stay null until this runs.
			InitializeComponent();
		}
	}
	
	
	
}
