/*
 * Hides the on-screen keyboard for the current activity; DeMystify has no body and does nothing.
 */
using Android.Views;
using Android.Views.InputMethods;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Services;
using Autofac;
using Melreza.Core.Service.Interface;
using Plugin.CurrentActivity;
using System;
using Xamarin.Essentials;

namespace Melreza.Droid.Services
{
    public class MystifySoftKeyboardService : IMystifySoftKeyboardService
    {
        public void DeMystify()
        {
        }

        public void Mystify()
        {
            try
            {
                // After the toggle, the keyboard is hidden from the current activity's decor view
                // window token, so it ends up closed for that window.
                var imm = InputMethodManager.FromContext(CrossCurrentActivity.Current.Activity.ApplicationContext);
                imm.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.ImplicitOnly);
                imm.HideSoftInputFromWindow(CrossCurrentActivity.Current.Activity.Window.DecorView.WindowToken, HideSoftInputFlags.None);
            }
            catch (Exception ex)
            {
                // Failures, such as there being no current activity, are posted to the reporting
                // service and not rethrown.
                AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(ex);
            }
        }

    }
}
