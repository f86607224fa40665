/*
 * Collects an animal identifier as a country code plus a numeric code, and optionally a name,
 * inside an animated popup. The constructors fill the country selector, set the labels and may
 * show the name search. OK or the return key checks the input. If it is valid, Boucle and/or Nom
 * are set and the popup closes. The close image instead sets HasBeenCanceled before the same
 * closing animation, which finally pops every open popup.
 */
using System;
using System.Linq;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Common;
using Melreza.Core.Localisation;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Birth.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoucleAnimalPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set only by the second constructor; when true, the name entry is shown, uses a text
        /// keyboard and is forced to upper case.
        /// </summary>
        private bool _canSearchByNom;

        /// <summary>
        /// Selected country code followed by the digits, for example "BE" and "1234" give "BE1234";
        /// stays null until a save passes the numeric check.
        /// </summary>
        public string Boucle { get; private set; }

        public string Nom { get; private set; }
        /// <summary>
        /// True only after the close image is tapped; a successful save leaves it false.
        /// </summary>
        public bool HasBeenCanceled { get; private set; }

        public BoucleAnimalPopup(string boucle)
        {
            InitializeComponent();
            Init();
            InitVisual();
            NumericCode.Text = boucle;
            // Dismisses any loading indicator still showing when this popup is built.
            UserDialogs.Instance.HideLoading();
        }

        public BoucleAnimalPopup(bool canSearchByNom = false)
        {
            InitializeComponent();
            _canSearchByNom = canSearchByNom;
            Init();
            InitVisual();

            if (_canSearchByNom)
            {
                SearchByNom.IsVisible = true;
                NomText.Keyboard = Keyboard.Text;
                NomText.TextChanged += Nom_TextChanged;
                NomText.Focus();
            }
        }

        private void InitVisual()
        {
            CancelButton.Text = AppResources.GenericCancel;
            SaveButton.Text = AppResources.BoutonOk;
            Message.Text = $"{AppResources.LabelBoucle4CharMin}. {AppResources.LabelForMorePrecision}";
            NumericCode.Placeholder = "1234";
        }

        private void Init()
        {
            // Offers the values of CodePaysIsoInt sorted alphabetically, with "BE" preselected.
            CountryCodeSelector.ItemsSource = Constant.CodePaysIsoInt.Values.OrderBy(c => c).ToList();
            CountryCodeSelector.SelectedItem = "BE";
            NumericCode.Focus();
        }

        protected override void OnAppearingAnimationEnd()
        {
            // Focus is requested again once the appearing animation ends, on top of the request
            // made in Init.
            NumericCode.Focus();
            base.OnAppearingAnimationEnd();
        }

        private void Nom_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            // Assigning the upper-cased text raises TextChanged once more, but the second pass
            // assigns an identical value, so it stops there.
            entry.Text = entry.Text.ToUpper();
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            var retValue = false;

            // Only digits with at least four characters are accepted: "123" or "12A4" fail, while
            // "1234" passes.
            if (Tools.IsStringNumeric(NumericCode.Text) && NumericCode.Text.Length >= 4)
            {
                Boucle = $"{CountryCodeSelector.SelectedItem}{NumericCode.Text}";
                retValue = true;
            }
            else
            {
                // The alert appears only when the name is empty as well, so a filled name can
                // replace an invalid code without an error.
                if (string.IsNullOrWhiteSpace(NomText.Text))
                {
                    UserDialogs.Instance.AlertAsync($"{AppResources.LabelMoreChiffres} (minimum 4){Environment.NewLine}{AppResources.AlertStringNotNumeric}");
                }
            }

            // The name is read whatever happened to the code, so one save can set both Boucle and
            // Nom.
            if (!string.IsNullOrWhiteSpace(NomText.Text))
            {
                Nom = NomText.Text;
                retValue = true;
            }

            // On invalid input nothing closes and the popup stays open for correction.
            if (retValue)
            {
                CloseThisShit();
            }
        }

        private async void CloseThisShit()
        {
            // Turns the callback-based finish handler of Animate into something that can be
            // awaited.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();

            var height = FrameContainer.Height;
            await Task.WhenAll(Message.FadeTo(0),
                 CountryCodeSelector.FadeTo(0),
                 NumericCode.FadeTo(0),
                 ButtonStack.FadeTo(0),
                 CloseImage.FadeTo(0),
                 CloseImage.ScaleTo(0, 250, Easing.SpringOut));

            // Shrinks HeightRequest from the current height to 80 over 250 ms in 16 ms steps; the
            // finish handler waits a further 300 ms before releasing the await below.
            FrameContainer.Animate("HideAnimation",
                (d) => { FrameContainer.HeightRequest = d; },
                height, 80, 16, 250, null, async (d, b) =>
                {
                    await Task.Delay(300);
                    taskSource.TrySetResult(true);
                });
            await taskSource.Task;
            // Removes every popup on the stack, not only this one.
            await Navigation.PopAllPopupAsync();
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            HasBeenCanceled = true;
            CloseThisShit();
        }

        private void Entry_Completed(object sender, EventArgs e)
        {
            // Pressing return in an entry runs the same checks as the OK button.
            SaveButton_Clicked(sender, e);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Setting -1 lets the frame size itself to its content again after an earlier closing
            // animation left it at 80.
            FrameContainer.HeightRequest = -1;
            CloseImage.Rotation = 30;
            CloseImage.Scale = 0.3;
            CloseImage.Opacity = 0;

            Img.Scale = 0.3;
            Img.Opacity = 0;

            Message.Scale = 0.3;
            Message.Opacity = 0;

            NumericCode.Scale = 0.3;
            NumericCode.Opacity = 0;

            CountryCodeSelector.Scale = 0.3;
            CountryCodeSelector.Opacity = 0;

            ButtonStack.Scale = 0.3;
            ButtonStack.Opacity = 0;

            Container.TranslationX = Container.TranslationX = -10;
            Container.Opacity = Container.Opacity = 0;

            // Two phases: the container, image and message appear first, then the inputs, buttons
            // and close image.
            await Task.WhenAll(Container.TranslateTo(0, 0, 400, Easing.SpringOut),
                Container.FadeTo(1, 250),
                Img.ScaleTo(1, 250),
                Img.FadeTo(1, 250),
                Message.ScaleTo(1, 250),
                Message.FadeTo(1, 250));

            await Task.WhenAll(NumericCode.ScaleTo(1, 250),
                NumericCode.FadeTo(1, 250),
                CountryCodeSelector.ScaleTo(1, 250),
                CountryCodeSelector.FadeTo(1, 250),
                ButtonStack.ScaleTo(1, 250),
                ButtonStack.FadeTo(1, 250),
                CloseImage.FadeTo(1, 250),
                CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                CloseImage.RotateTo(0, 250));
        }

        private void SearchByNom_Focused(object sender, FocusEventArgs e)
        {
            // Brings the focused search area to full opacity and dims the other one to 0.8.
            Task.WhenAll(SearchByNom.FadeTo(1, 500), SearchByBoucle.FadeTo(0.8, 500));
        }

        private void SearchByBoucle_Focused(object sender, FocusEventArgs e)
        {
            Task.WhenAll(SearchByNom.FadeTo(0.8, 500), SearchByBoucle.FadeTo(1, 500));
        }
    }
}
