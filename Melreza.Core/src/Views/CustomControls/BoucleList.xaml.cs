/*
 * Shows the given strings as tappable BoucleFrame rows in a popup, in either single-select or
 * multi-select mode. In single-select mode a tap stores SelectedBoucle, signals the wait handle,
 * raises WhenSomeOrOneHaveBeenSelected and closes the popup. In multi-select mode taps add or
 * remove entries in SelectedBoucleList, and the Ok button shows the running count. Callers can
 * await the page, because GetAwaiter blocks until a tap or any close path signals the handle.
 */
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoucleList : PopupPage, INotifyCompletion
    {
        IEnumerable<string> _listeBoucleOriginal = null;
        /// <summary>
        /// Auto-reset handle: each Set releases one pending WaitOne, then the handle returns to
        /// unsignaled.
        /// </summary>
        EventWaitHandle _waitHandle = null;

        public string SelectedBoucle { get; set; }
        public bool SingleSelect { get; set; }
        public List<string> SelectedBoucleList { get; set; }
        /// <summary>
        /// Only Ok_Clicked sets this to true, so a caller can tell confirmation apart from Cancel,
        /// back or background closes.
        /// </summary>
        public bool IsDone { get; set; }
        public event EventHandler WhenSomeOrOneHaveBeenSelected;

        /// <summary>
        /// Waits in WaitOne on a worker thread until a single-select tap or any close (Ok, Cancel,
        /// back, background) signals the handle, then hands back SelectedBoucle.
        /// </summary>
        public TaskAwaiter<string> GetAwaiter()
        {
            return Task.Run(() =>
            {
                _waitHandle?.WaitOne(); //block wait on a worker thread

                // Read only after the signal. In multi-select mode no code here assigns it, so it
                // stays null unless set from outside.
                return SelectedBoucle;
            }).GetAwaiter(); //this is the return value after wait
        }

        public BoucleList(IEnumerable<string> listBoucle, bool singleSelect = true)
        {
            InitializeComponent();
            InitVisual();

            // SingleSelect must be set before GenerateLabelList runs, because it picks the tap
            // handler for each row.
            SingleSelect = singleSelect;
            OkButton.IsVisible = !SingleSelect;
            IsDone = false;
            _listeBoucleOriginal = listBoucle;
            SelectedBoucleList = new List<string>();
            // Created unsignaled (false), so an awaiting caller blocks until a tap or close calls
            // Set.
            _waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            GenerateLabelList();
        }

        private void InitVisual()
        {
            OkButton.Text = Melreza.Core.Localisation.AppResources.BoutonOk;
            CancelButton.Text = Melreza.Core.Localisation.AppResources.GenericCancel;
        }

        private void GenerateLabelList()
        {
            foreach (var item in _listeBoucleOriginal)
            {
                var label = new BoucleFrame(item, true);
                // The handler is bound once, when the row is built. Changing SingleSelect later
                // does not rewire existing rows.
                if (SingleSelect)
                {
                    label.AddTapEvent(Tap_Tapped);
                }
                else
                {
                    label.AddTapEvent(AddOrRemoveBoucle);
                }
                Container.Children.Add(label);
            }
        }

        private async void Tap_Tapped(object sender, EventArgs e)
        {
            var label = (BoucleFrame)sender;
            SelectedBoucle = label.Boucle;

            // Set is called before CloseAllPopup so the awaiting task resumes with SelectedBoucle
            // already assigned. The event passes the chosen string as sender and null args.
            _waitHandle?.Set();

            WhenSomeOrOneHaveBeenSelected?.Invoke(SelectedBoucle, null);

            CloseAllPopup();
        }

        private void AddOrRemoveBoucle(object sender, EventArgs e)
        {
            try
            {
                var label = (BoucleFrame)sender;

                // The row's IsSelected state decides the action: selected adds the string,
                // unselected removes its first occurrence.
                if (label.IsSelected)
                {
                    SelectedBoucleList.Add(label.Boucle);
                }
                else
                {
                    SelectedBoucleList.Remove(label.Boucle);
                }
                // For example, selecting two rows shows "OK (2)". Deselecting both brings the
                // count to 0, and the next check restores the localized label.
                OkButton.Text = $"OK ({SelectedBoucleList.Count})";

                if (SelectedBoucleList.Count == 0)
                {
                    OkButton.Text = Melreza.Core.Localisation.AppResources.BoutonOk;
                }
            }
            catch (Exception)
            {

            } 
        }

        /// <summary>
        /// Construit un formating pour avoir un numéro de boucle fait de 2 labels. 1 à gauche pour le prefix <br />
        /// 1 à droite pour le suffix, les deux textes se rejoignant au centre.
        /// </summary>
        /// <param name="classId">classId pour tap</param>
        /// <param name="prefix">Texte à gauche.</param>
        /// <param name="suffix">Texte à droite.</param>
        /// <returns>StackLayout avec formating pour les numéro de boucle.</returns>
        private StackLayout BasicLabelStack(string classId, string prefix, string suffix)
        {
            // The tap recognizer below routes to Tap_Tapped, the same handler used by
            // single-select rows.
            var stack = new StackLayout { Orientation = StackOrientation.Horizontal };
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;
            stack.Padding = 0;
            stack.ClassId = classId;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Tap_Tapped;
            stack.GestureRecognizers.Add(tapGestureRecognizer);
            stack.Children.Add(new Label
            {
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Text = prefix
            });
            stack.Children.Add(new Label
            {
                FontSize = 24,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = suffix,
                FontAttributes = FontAttributes.Bold
            });
            return stack;
        }

        private void Ok_Clicked(object sender, EventArgs e)
        {
            // Signals without touching SelectedBoucleList, so the multi-select choices stay
            // available to the caller.
            IsDone = true;
            _waitHandle?.Set();
            CloseAllPopup();
        }
        protected override bool OnBackButtonPressed()
        {
            // Unlike Cancel and background taps, the back button keeps SelectedBoucleList.
            // Returning true marks the press as handled.
            _waitHandle?.Set();
            CloseAllPopup();
            return true;
        }
        private void Close_Tapped(object sender, EventArgs e)
        {
            // Clearing before the signal means a multi-select caller reads an empty list after a
            // cancel.
            SelectedBoucleList.Clear();
            _waitHandle?.Set();
            CloseAllPopup();
        }
        protected override bool OnBackgroundClicked()
        {
            SelectedBoucleList.Clear();
            _waitHandle?.Set();
            CloseAllPopup();
            // Returns false so the page does not close itself; CloseAllPopup's animation and
            // PopAllPopupAsync remove it.
            return false;
        }

        async void CloseAllPopup()
        {
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();

            // Captured before the fades, as the start value of the shrink animation.
            var currentHeight = FrameContainer.Height;
            await Task.WhenAll(
                 Container.FadeTo(0),
                 OkButton.FadeTo(0),
                 CancelButton.FadeTo(0),
                 CloseImage.FadeTo(0),
                 CloseImage.ScaleTo(0, 250, Easing.SpringOut)
            );

            // Steps HeightRequest from the captured height down to 170 (for example 400 to 170)
            // over 250 ms at 16 ms per frame. The finished callback waits a further 300 ms, then
            // completes taskSource.
            FrameContainer.Animate("HideAnimation", new Action<double>((d) =>
               {
                   FrameContainer.HeightRequest = d;
               }), currentHeight, 170, 16, 250, Easing.Linear, new Action<double, bool>(async (d, b) =>
                   {
                       await Task.Delay(300);
                       taskSource.TrySetResult(true);

                   }), null);

            // Popping waits for the shrink animation and the extra delay to finish.
            await taskSource.Task;

            // Removes every popup on the stack, not only this page.
            await Navigation.PopAllPopupAsync();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // -1 returns the frame to automatic height, undoing the 170 left by an earlier close.
            FrameContainer.HeightRequest = -1;

            // These starting values are animated back below to rotation 0, scale 1 and opacity 1.
            CloseImage.Rotation = 30;
            CloseImage.Scale = 0.3;
            CloseImage.Opacity = 0;

            Container.TranslationX = Container.TranslationX = -10;
            Container.Opacity = Container.Opacity = 0;

            var time = (uint)400;

            // The content first slides 10 units into place over 400 ms while fading in. Only after
            // that does the second batch animate the close icon and buttons.
            await Task.WhenAll(
                Container.TranslateTo(0, 0, time, Easing.SpringOut),
                Container.FadeTo(1)
            );

            await Task.WhenAll(
                CloseImage.FadeTo(1),
                CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                CloseImage.RotateTo(0),
                OkButton.ScaleTo(1),
                OkButton.FadeTo(1),
                CancelButton.ScaleTo(1),
                CancelButton.FadeTo(1)
            );
        }

        public void OnCompleted(Action continuation)
        {
            if (continuation != null)
            {
                continuation.BeginInvoke(null, null);
            }
        }
    }
}
