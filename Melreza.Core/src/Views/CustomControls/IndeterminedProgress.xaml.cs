/*
 * Shows a red cursor that sweeps back and forth across the screen while a LoadingInfo resolved
 * from the Autofac container reports IsLoading, and shows its Text in a label. The constructor
 * subscribes to LoadingInfo.PropertyChanged and then calls Start, so the view picks up state that
 * was set before it existed. Each IsLoading change also tells the idle-switch service the new
 * value on the main thread. Any exception raised while reacting to a change is posted to the App
 * Center logger.
 */
using SyneRex.CoreShared.DependencyInjection;
using Autofac;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Service.Interface;
using Melreza.Core.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndeterminedProgress : ContentView
    {
        private double _scale;
        TapGestureRecognizer _tapMeInfoLoading;
        public IndeterminedProgress()
        {
            InitializeComponent();
            // 2.5 is both the cursor's resting scale and the peak of each pulse.
            _scale = 2.5;
            _tapMeInfoLoading  = new TapGestureRecognizer();
            _tapMeInfoLoading.Tapped += LoadingInfo_Tapped;
            Cursor.Scale = _scale;
            Cursor.Color = Theme.Red;
            LoadingInfoStack.GestureRecognizers.Add(_tapMeInfoLoading);
            var loading = AppContainer.Container.Resolve<LoadingInfo>();
            loading.PropertyChanged += Loading_PropertyChanged;
            Start();
        }

        public void Start()
        {
            Text.Text = AppContainer.Container.Resolve<LoadingInfo>().Text;
            // Invoking the handler directly with a synthetic "IsLoading" event aligns the fade and
            // animation with the current value. Without this, nothing would happen until the value
            // next changed.
            Loading_PropertyChanged(AppContainer.Container.Resolve<LoadingInfo>(), new PropertyChangedEventArgs("IsLoading"));
        }
        private async void Loading_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            try
            {
                var data = (LoadingInfo)sender;
                if (e.PropertyName == "IsLoading")
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AppContainer.Container.Resolve<ISwitchIdleService>().SwitchIt(data.IsLoading);
                    });
                    if (data.IsLoading)
                    {
                        // Cancelling first stops any earlier cursor animation before a new sweep
                        // loop begins.
                        Cursor.CancelAnimations();
                         await Task.Run(async () =>
                        {
                            await LoadingInfoStack.FadeTo(1, 500);
                            // LoadingInfo is re-resolved and checked once per pass, so the loop
                            // only exits after a full pass ends. Each pass moves the cursor to
                            // half the screen width minus 40, then to minus half the width, taking
                            // 1800 ms each way. With ScreenWidth 400, x goes to 160 and then to
                            // -200.
                            while (AppContainer.Container.Resolve<LoadingInfo>().IsLoading)
                            {
                                // The pulse is not awaited, so it runs alongside the move. It
                                // lasts 900 + 900 = 1800 ms, shrinking from 2.5 to 0.1 once per
                                // leg of the sweep.
                                Task.Run(async () =>
                                {
                                    await Cursor.ScaleTo(_scale, 900, Easing.SinInOut);
                                    await Cursor.ScaleTo(0.1, 900,Easing.SinInOut);
                                });
                                await Cursor.TranslateTo((App.ScreenWidth / 2) - 40, 0, 1800, Easing.SinInOut);
                                Task.Run(async () =>
                                {
                                    await Cursor.ScaleTo(_scale, 900, Easing.SinInOut);
                                    await Cursor.ScaleTo(0.1, 900,Easing.SinInOut);
                                });
                                await Cursor.TranslateTo(-(App.ScreenWidth / 2), 0, 1800, Easing.SinInOut);
                            }
                        });
                    }
                    else
                    {
                        // On stop, the cursor slides back to x 0 over 900 ms while the bar fades
                        // out over 500 ms. The two animations are awaited together.
                        Cursor.CancelAnimations();
                        await Task.WhenAll<bool>(Cursor.TranslateTo(0, 0, 900, Easing.SinInOut),
                        LoadingInfoStack.FadeTo(0, 500));
                    }
                }
                if (e.PropertyName == "Text")
                {
                    // A null Text is ignored, so the label keeps its previous message.
                    if (data.Text != null)
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Text.Text = data.Text;
                        });
                }
            }
            catch (Exception exception)
            {
                // This handler is async void, so an exception not caught here would have no caller
                // to observe it.
                await AppContainer.Container.Resolve<SyneRex.CoreShared.Logger.IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
        }
        /// <summary>
        /// Builds a 17-high stack holding a 30 by 3 red box scaled by _scale. The stack is both
        /// assigned to LoadingInfoStack and returned.
        /// </summary>
        Xamarin.Forms.View BuildLoadingBar()
        {
            LoadingInfoStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 17,
                VerticalOptions = LayoutOptions.Start,
                Padding = 1,
                Children = {
                        new BoxView {
                             Scale = _scale,
                             HeightRequest=3,
                             MinimumWidthRequest=3,
                             WidthRequest=30,
                             HorizontalOptions= LayoutOptions.CenterAndExpand,
                             Color = Theme.Red,
                             VerticalOptions = LayoutOptions.CenterAndExpand,
                        },
                    },
            };
            return LoadingInfoStack;
        }
        private async void LoadingInfo_Tapped(object sender, EventArgs e)
        {

        }
    }
}
