/*
 * Runs a popup tutorial as a fixed sequence of steps, each marked by a ClassId string kept on a
 * stack, where the top of the stack is the step on screen. A tap calls NextView, which fades
 * Header, Body and Footer out, toggles the children tagged with the old and new step, and fades
 * them back in, while SetTransparent moves a half-opacity highlight in TheGrid from one step to
 * the next. The _isTransiting flag keeps one transition at a time. CloseAllPopup, reached from the
 * last step, the close tap or seven taps on StartImage, saves the user's first-run flag, shrinks
 * the frame and pops every popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melreza.Core.Localisation;
using Melreza.Core.ViewModels;
using Microsoft.AppCenter.Analytics;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Managers;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Melreza.Core.Views.Pages.Tutorial
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Home : PopupPage
	{
        /// <summary>
        /// Steps still ahead, with the current step on top; the tutorial ends when only one step is
        /// left.
        /// </summary>
        private Stack<string> _tutoPageStack;
        /// <summary>
        /// Its IsPresented flag is driven by the Menu0 and Menu4 steps, so the menu is open while
        /// the tutorial describes it.
        /// </summary>
        private RootPage _theRoot;
        /// <summary>
        /// Counts taps on StartImage; closing fires only when the count is exactly 7, so later taps
        /// do nothing.
        /// </summary>
        private int _skipTuto;
        /// <summary>
        /// Set during a transition so that taps made mid-animation are ignored.
        /// </summary>
        private bool _isTransiting;

        public Home(RootPage theRoot)
        {
            _theRoot = theRoot;

            InitializeComponent();

            _skipTuto = 0;
            _isTransiting = false;

            // Gives the left column half the screen plus 50, so a 400-wide screen yields 250.
            LeftColumn.Width = new GridLength(App.ScreenWidth / 2 + 50);
            if (Device.RuntimePlatform == Device.iOS)
            {
                MenuGrid.Height = 20;
            }

            var tapSkipTuto = new TapGestureRecognizer();
            tapSkipTuto.Tapped += SkipTuto_Tapped;
            StartImage.GestureRecognizers.Add(tapSkipTuto);

            // Stack pushes the list in order, so "Start" ends on top and the steps pop as Start,
            // MenuClick, Menu0 through Menu4, then End.
            _tutoPageStack = new Stack<string>(new List<string>
            {
                "End",
                "Menu4",
                "Menu3",
                "Menu2",
                "Menu1",
                "Menu0",
                "MenuClick",
                "Start"
            });

            InitVisual();
        }

        private void SkipTuto_Tapped(object sender, EventArgs e)
        {
            _skipTuto += 1;

            if (_skipTuto == 7)
            {
                CloseAllPopup();
            }
        }

        private void InitVisual()
        {
            ButtonStart.Text = AppResources.TutoButtonStart;
            ButtonLoading.Text = AppResources.TutoContinue;
            ButtonSetting.Text = AppResources.TutoContinue;
            ButtonMenu0.Text = AppResources.TutoContinue;
            ButtonMenu1.Text = AppResources.TutoContinue;
            ButtonMenu2.Text = AppResources.TutoContinue;
            ButtonMenu3.Text = AppResources.TutoContinue;
            ButtonMenu4.Text = AppResources.TutoContinue;
            ButtonEnd.Text = AppResources.TutoButtonEnd;
            ButtonNewsLeft.Text = AppResources.BoutonOk;
            ButtonNewsRight.Text = AppResources.ButtonItsGreat;
            Welcome.Text = AppResources.TutoWelcome;
            Loading.Text = AppResources.TutoLoading;
            Menu0.Text = AppResources.TutoMenu0;
            Menu1.Text = AppResources.TutoMenu1;
            Menu2.Text = AppResources.TutoMenu2;
            Menu3.Text = AppResources.TutoMenu3;
            Menu4.Text = AppResources.TutoMenu4;
            MenuClick.Text = AppResources.TutoMenuClick;
            NewsTitle.Text = AppResources.TutoNewsTitle;
            News0.Text = AppResources.TutoNews0;
            // News1 gets blank text rather than a resource string.
            News1.Text = "       ";
            End.Text = AppResources.TutoEnd;
        }

        private async void NextView(object sender, EventArgs e)
        {
            try{
                // With eight steps this branch runs seven times; once only "End" is left, the next
                // tap closes the tutorial.
                if (_tutoPageStack.Count > 1 && !_isTransiting)
                {
                    _isTransiting = true;
                    var oldElement = _tutoPageStack.Pop();
                    await AnimateThisShit(oldElement, false);
                    
                    // Toggling hides the old step's children, and toggling the new one below shows
                    // its children, as long as each step starts out with only its own children
                    // visible.
                    ShowHide(Header, oldElement);
                    ShowHide(Body, oldElement);
                    ShowHide(Footer, oldElement);
                    
                    var newElement = _tutoPageStack.Peek();
                    
                    ShowHide(Header, newElement);
                    ShowHide(Body, newElement);
                    ShowHide(Footer, newElement);

                    await AnimateThisShit(newElement, true);

                    _isTransiting = false;
                }
                else if (_tutoPageStack.Count == 1 && !_isTransiting)
                {
                    _isTransiting = true;
                    // The flag stays true here, so repeated taps cannot start a second close.
                    CloseAllPopup();
                }
            }catch(Exception){
                
            }
        }

        private void TheCoolNextView(object sender, EventArgs e)
        {
            // NextView is async void, so it returns at its first await and the event is tracked
            // while the transition is still running.
            NextView(sender, e);
            Analytics.TrackEvent("Cool", new Dictionary<string, string> { { "Message", "un user est content des news" } });
        }

        private async Task AnimateThisShit(string oldElement, bool fadeIn)
        {
            // Stops any running fades on the highlights and sections before starting new ones, so
            // overlapping animations do not leave the views half-faded.
            CancelAnimations();

            if (fadeIn)
            {
                await Task.WhenAll(
                            FadeIn(),
                            SetTransparent(oldElement)
                            );
            }
            else
            {
                await Task.WhenAll(
                            FadeOut(),
                            SetTransparent(oldElement)
                            );
            }
        }

        /// <summary>
        /// Toggles a highlight in TheGrid: an element at exactly 0.5 opacity fades to 0, and any
        /// other value fades to 0.5, so the leaving step loses its highlight and the arriving step
        /// gains one.
        /// </summary>
        private async Task SetTransparent(string element)
        {
            var transparentElement = TheGrid.Children.FirstOrDefault(ch => ch.ClassId == element);
            if(transparentElement != null)
            {
                if (transparentElement.Opacity == 0.5)
                {
                    await transparentElement.FadeTo(0,500);
                }
                else
                {
                    await transparentElement.FadeTo(0.5,500);
                }
            }
        }

        /// <summary>
        /// Flips the visibility of the child in the given section whose ClassId matches the step.
        /// Menu0 opens the root menu whenever it is toggled, and Menu4 closes it only when it is
        /// being hidden, so the menu stays open from Menu0 through Menu4.
        /// </summary>
        private void ShowHide(StackLayout stack,string element)
        {
            var childToShoshi = stack.Children.FirstOrDefault(ch => ch.ClassId == element);
            if (childToShoshi != null)
            {
                childToShoshi.IsVisible = !childToShoshi.IsVisible;

                if (element == "Menu0")
                {
                    _theRoot.IsPresented = true;
                }
                else if (element == "Menu4" && !childToShoshi.IsVisible)
                {
                    _theRoot.IsPresented = false;
                }
            }
        }

        private async Task FadeIn()
        {
            await Task.WhenAll(
                Header.FadeTo(1,500),
                Body.FadeTo(1,500),
                Footer.FadeTo(1,500),
                Header.TranslateTo(0,0,500),
                Body.TranslateTo(0,0,500),
                Footer.TranslateTo(0,0,500)
            );
        }

        /// <summary>
        /// Slides the sections one screen width to the left while fading them. FadeIn brings them
        /// back to the origin, which gives a leftward exit followed by a return.
        /// </summary>
        private async Task FadeOut()
        {
            await Task.WhenAll(
                Header.FadeTo(0, 500),
                Body.FadeTo(0, 500),
                Footer.FadeTo(0, 500),
                Header.TranslateTo(-App.ScreenWidth, 0, 500),
                Body.TranslateTo(-App.ScreenWidth, 0, 500),
                Footer.TranslateTo(-App.ScreenWidth, 0, 500)
            );
        }

        private void CancelAnimations()
        {
            BackGroundMenuClick.CancelAnimations();
            BackGroundMenu0.CancelAnimations();
            BackGroundMenu1.CancelAnimations();
            BackGroundMenu2.CancelAnimations();
            BackGroundMenu3.CancelAnimations();
            BackGroundMenu4.CancelAnimations();
            Header.CancelAnimations();
            Body.CancelAnimations();
            Footer.CancelAnimations();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back button as handled, so the tutorial cannot be dismissed
            // that way.
            return true;
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the background is tapped.
            return false;
        }

        /// <summary>
        /// Persists FirstRun = false and pushes the user preference before any animation, so the
        /// tutorial is not shown again even if the closing animation is cut short.
        /// </summary>
        private async void CloseAllPopup()
        {
            var userManager = AppContainer.Container.Resolve<IUserManager>();
            var user = await userManager.GetUser("CurrentUser");
            user.FirstRun = false;
            await userManager.InsertOrUpdateUser(user);
            await userManager.PushUserPreference(user, AppContainer.Container.Resolve<LoadingInfo>().IsLoading);

            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();

            var currentHeight = FrameContainer.Height;

            await Task.WhenAll(
                    Welcome.FadeTo(0, 250)
                );

            // Shrinks the frame from its current height to 70 over 250 ms at 16 ms per frame. The
            // finish callback waits a further 300 ms before completing the TaskCompletionSource,
            // which holds the popups open until then.
            FrameContainer.Animate("HideAnimation", d => {
                FrameContainer.HeightRequest = d;
            }, currentHeight, 70, 16, 250, null, async (d,b) => {
                await Task.Delay(300);
                taskSource.TrySetResult(true);
            });

            await taskSource.Task;

            await Navigation.PopAllPopupAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A HeightRequest of -1 returns the frame to automatic sizing, undoing the height that
            // an earlier close animation left behind.
            FrameContainer.HeightRequest = -1;
            // Puts the container 10 units to the left and fully transparent, so the entry
            // animation below slides it in and fades it up.
            Container.TranslationX = Container.TranslationX = -10;
            Container.Opacity = Container.Opacity = 0;

            //Entry animation
            await Task.WhenAll(
                    Container.TranslateTo(0, 0, 400, Easing.SpringOut),
                    Container.FadeTo(1, 250)
                );

            // Welcome is shown only after the container has arrived, scaling and fading to full
            // size together.
            await Task.WhenAll(
                    Welcome.ScaleTo(1, 250),
                    Welcome.FadeTo(1, 250)
                );
        }
	}
}
