/*
 * Drives a scroll arrow on the page: clicking it scrolls the content to its end while the arrow
 * fades, or, once scrolling isn't needed, replaces the arrow with Suivant and runs Suivant's click
 * handler. Reaching the bottom by hand also swaps them, through MakeArrowDisappear clearing the
 * shared _shouldScrollDown flag.
 */
using Autofac;

using Melreza.Core.Models;

using System;

using SyneRex.CoreShared;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Services;
using Rg.Plugins.Popup.Services;

using System.Threading.Tasks;
using Melreza.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Birth
{
    public partial class ComplementaryData : ContentPage
    {
	    private async void Scroll_Clicked(object sender, EventArgs e)
	    {

	        try
	        {
	            // Content no taller than the screen skips scrolling, so even a first click goes
	            // straight to the Suivant step.
	            if (_shouldScrollDown && Container.Height > App.ScreenHeight)
	            {
	                // Fade and scroll run at once; both must finish before the swap.
	                await Task.WhenAll(Scroll.FadeTo(0, 500),
	                    DaScroll.ScrollToAsync(Container, ScrollToPosition.End, true));

	                await MakeArrowDisappear();

	                return;
	            }

	            await Scroll.FadeTo(0, 500);
	            Scroll.IsVisible = false;
	            Suivant.IsVisible = true;
	            await Suivant.FadeTo(1, 500);
	            Suivant_Clicked(sender, e);
	        }
	        catch (Exception exception)
	        {
	            // Being an async void handler, errors are posted here rather than left to escape.
	            await AppContainer.Container.Resolve<IAppCenterEventHandlerService>()
	                .PostExceptionAsync(exception);
	        }
	    }

        private async Task MakeArrowDisappear()
	    {
	        _shouldScrollDown = false;

	        Scroll.IsVisible = false;
	        Suivant.IsVisible = true;
	        await Suivant.FadeTo(1, 500);
	    }

	    private void DaScroll_Scrolled(object sender, ScrolledEventArgs e)
	    {
	        // With a content height of 1500 and a view height of 800, this fires once ScrollY
	        // reaches 700.
	        if (DaScroll.ContentSize.Height - DaScroll.Height <= e.ScrollY)
	        {
	            Scroll.FadeTo(0, 500);
	            MakeArrowDisappear();
	        }
	    }
    }
}
