/*
 * Shows a camera scanner that reads QR codes and CODE_128 barcodes and turns them into an animal
 * identifier with a herd number, a loaded deal, or a list of animals. Each scanner hit is moved to
 * the main thread, where ScanPage_OnScanResult pauses analysis, sends QR codes to ProcessQr and
 * decodes barcodes itself. In single mode the first accepted code is stored in Result and the page
 * closes. In multi mode animals build up in MelrezaList and scanning resumes. IsDone is set
 * whenever the page goes away, and it tells the result handler not to restart the camera.
 */
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Melreza.Core.Models.Deal;
using Melreza.Core.Service.Interface;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrLecteur
    {
        /// <summary>
        /// Created and wired in the constructor; the lifecycle overrides and result handlers toggle
        /// its IsScanning and IsAnalyzing flags to stop and resume the camera.
        /// </summary>
        ZXingScannerView _scanPage;
        /// <summary>
        /// Hosts the flash and done buttons; in multi mode its bottom text also shows the running
        /// count of distinct animals.
        /// </summary>
        ZXingDefaultOverlay _overlay;

        /// <summary>
        /// Fixed at construction: true keeps the popup open and collects animals in MelrezaList,
        /// false closes after the first accepted code.
        /// </summary>
        private readonly bool _multiSelect;
        /// <summary>
        /// Counts only distinct animals added by AddOrReplaceMelreza, so a duplicate scan leaves the
        /// on-screen count unchanged.
        /// </summary>
        private int _nombreDeQrScanned;
		private IAppCenterEventHandlerService _appCenterEventHandler;
        private IBarcodeBoucleDecoderService _barcodeBoucleDecoder;
        private IQrDecoderService _qrDecoder;

        /// <summary>
        /// Herd number of the last accepted code, set only by the single-select paths alongside
        /// Result.
        /// </summary>
        public string NumeroDeTroupeau { get; private set; }
        /// <summary>
        /// Code QR décodé
        /// </summary>
        public object Result { get; set; }
        /// <summary>
        /// Vrai si la page est terminé avec success ; Faux autre cas
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// Filled only in multi mode, with one entry per distinct Id; callers read it after the
        /// page closes.
        /// </summary>
        public List<MelrezaEntity> MelrezaList { get; set; }

        /// <summary>
        /// Raised when the user leaves through the done button or the hardware back button, before
        /// the page closes.
        /// </summary>
        public event EventHandler IsBackForGood;
        /// <summary>
        /// Raised with the loaded deal as sender and null arguments when a QR code resolves to a
        /// deal.
        /// </summary>
        public event EventHandler WhenHasScanTransport;
        public QrLecteur(bool multiSelect = false)
        {
            InitializeComponent();

			// These three services are resolved once here; the deal and animal managers are
			// resolved later, at each use.
			_qrDecoder = AppContainer.Container.Resolve<IQrDecoderService>();
			_appCenterEventHandler = AppContainer.Container.Resolve<IAppCenterEventHandlerService>();
            _barcodeBoucleDecoder = AppContainer.Container.Resolve<IBarcodeBoucleDecoderService>();

            Result = null;
            IsDone = false;
            MelrezaList = new List<MelrezaEntity>();

            _multiSelect = multiSelect;
            Icon = "qr.png";
            Title = "";

            // Both formats are accepted and inverted codes are tried; the one-unit delays keep
            // analysis nearly continuous, which is why each result pauses it first.
            _scanPage = new ZXingScannerView
            {
                IsScanning = true,
                IsAnalyzing = true,
                Options = new MobileBarcodeScanningOptions
                {
                    TryHarder = true,
                    AutoRotate = true,
                    DisableAutofocus = false,
                    DelayBetweenAnalyzingFrames = 1,
                    DelayBetweenContinuousScans = 1,
                    CharacterSet = "UTF-8",
                    UseNativeScanning = false,
                    TryInverted = true,
                    CameraResolutionSelector = HandleCameraResolutionSelectorDelegate,
                    PossibleFormats = new List<BarcodeFormat>
                    {
                        BarcodeFormat.CODE_128,
                        BarcodeFormat.QR_CODE
                    }
                }
            };

            // Results arrive off the UI thread and are moved to the main thread, because the
            // handler changes views, shows dialogs and navigates.
            _scanPage.OnScanResult += result => Device.BeginInvokeOnMainThread(async () => await ScanPage_OnScanResult(result));


            _overlay = new ZXingDefaultOverlay
            {
				TopText = AppResources.LabelImmobilisezTelephoneQRCode,
				BottomText = AppResources.LabelLectureAuto,
                ShowFlashButton = true
            };
            var backButton = new DoneButton();
            backButton.WhenDone += BackButton_Touched;

            // Puts the done button in row 2 of the overlay grid.
            Grid.SetRow(backButton, 2);
            _overlay.Children.Add(backButton);

            // The flash button just flips the torch; OnDisappearing forces it off again.
            _overlay.FlashButtonClicked += (sender, e) => { _scanPage.IsTorchOn = !_scanPage.IsTorchOn; };

            MainStackLayout.Children.Add(_scanPage);
            MainStackLayout.Children.Add(_overlay);
        }

        /// <summary>
        /// Starts from 800x600 and takes any listed resolution that is wider or taller than the
        /// current pick, so the result depends on list order. For example, [640x480, 1280x720,
        /// 1920x1080] gives 1920x1080. A null or empty list returns the 800x600 starting value
        /// itself.
        /// </summary>
        private static CameraResolution HandleCameraResolutionSelectorDelegate(List<CameraResolution> resolutionList)
        {
            var metner = new CameraResolution { Width = 800, Height = 600 };

            foreach (var resolution in (resolutionList ?? new List<CameraResolution>()).ToList())
            {
                if (resolution.Width > metner.Width || resolution.Height > metner.Height)
                {
                    metner = resolution;
                }
            }

            return metner;
        }
        /// <summary>
        /// Raises IsBackForGood first, then closes. The page may be shown as a popup or pushed as a
        /// normal page, so a failed popup pop falls back to a regular pop; the same pattern closes
        /// the page everywhere below.
        /// </summary>
        private async void BackButton_Touched(object sender, EventArgs e)
        {
            IsBackForGood?.Invoke(sender, e);
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch (Exception)
            {
                await Navigation.PopAsync();
            }
        }
        /// <summary>
        /// Marks the page done so a pending result handler won't restart the camera, then raises
        /// IsBackForGood with null sender and arguments.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            IsDone = true;
            IsBackForGood?.Invoke(null, null);
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Closing the page comes through here, so IsDone is set and both the camera and the torch
        /// are turned off.
        /// </summary>
        protected override void OnDisappearing()
        {
            IsDone = true;
            _scanPage.IsTorchOn = false;
            _scanPage.IsScanning = false;
            base.OnDisappearing();
        }
        /// <summary>
        /// Restarts analysis and the camera preview whenever the page is shown again.
        /// </summary>
        protected override void OnAppearing()
        {
            _scanPage.IsAnalyzing = true;
            _scanPage.IsScanning = true;
            base.OnAppearing();
        }

		/// <summary>
		/// Analysis is paused first so frames arriving during the awaits below are not decoded
		/// again; the finally block resumes it, including after an error, unless the page has closed.
		/// </summary>
		async Task ScanPage_OnScanResult(Result result)
        {
            try
            {

                _scanPage.IsAnalyzing = false;
                _scanPage.IsScanning = false;

                // QR codes vibrate for 250 ms and go to ProcessQr. CODE_128 is split by the
                // barcode decoder into a national number and a herd number. Any other format shows
                // an alert.
                if (result.BarcodeFormat == BarcodeFormat.QR_CODE)
				{
					// Vibrer
					Plugin.Vibrate.CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(250));

					await ProcessQr(result);
                }
                else if (result.BarcodeFormat == BarcodeFormat.CODE_128)
                {
                    _barcodeBoucleDecoder.Decode(result.Text, out var numeroNational, out var numeroDeTroupeau);

                    if (_multiSelect)
                    {
                        // The scanned tag is downloaded as one animal and merged by Id, so
                        // scanning the same tag twice keeps the count unchanged.
                        AddOrReplaceMelreza(await AppContainer.Container.Resolve<IMelrezaManager>().DownloadOne(numeroNational, numeroDeTroupeau));

                        _scanPage.IsAnalyzing = true;
                        _scanPage.IsScanning = true;
                        // Scanner and overlay are removed and re-added in the constructor's order
                        // around the count update. For example, after two distinct tags the text
                        // ends with a new line and "2 codes"; after one it ends with "1 code".
                        MainStackLayout.Children.Remove(_scanPage);
                        MainStackLayout.Children.Add(_scanPage);
                        _overlay.BottomText = $"{AppResources.LabelLectureAuto}\n{_nombreDeQrScanned} code{(_nombreDeQrScanned > 1 ? "s" : "")}";
                        MainStackLayout.Children.Remove(_overlay);
                        MainStackLayout.Children.Add(_overlay);
                    }
                    else
                    {
                        // Single mode returns the national number as Result, not an entity.
                        Result = numeroNational;
                        NumeroDeTroupeau = numeroDeTroupeau;

                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch (Exception)
                        {
                            await Navigation.PopAsync();
                        }

                    }
                }
                else
                {
                    // Any format other than the two listed ends here; analysis then resumes in the
                    // finally block.
                    await UserDialogs.Instance.AlertAsync(AppResources.AlertInvalidQrCode, null, null);
                }
            }
            catch (Exception exception)
            {
                // Errors are posted to the logging service instead of being rethrown, because this
                // runs as a main-thread callback that nobody awaits.
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
            finally
            {
                // IsDone is true once the page has closed or the user declined another code, so
                // the camera is not restarted on a dismissed page.
                if (!IsDone)
                {
                    _scanPage.IsAnalyzing = true;
                    _scanPage.IsScanning = true;
                }
            }

        }
        /// <summary>
        /// Asks the QR decoder whether the text describes a deal; any other text is parsed as an
        /// animal.
        /// </summary>
        async Task ProcessQr(Result result)
        {
            if (_qrDecoder.GetType(result.Text) == typeof(DealEntity))
            {
                // Deal QR codes close the page in both single and multi mode.
                Result = await AppContainer.Container.Resolve<IDealManager>().LoadFromQr(result.Text);

                WhenHasScanTransport?.Invoke(Result, null);

                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch (Exception)
                {
                    await Navigation.PopAsync();
                }
                return;
            }
            var melrezaEntity = new MelrezaEntity(result.Text);
            if (melrezaEntity != null)
            {
                // Records each accepted animal QR scan with a fixed set of properties.
                _appCenterEventHandler.TrackEvent("MelrezaQrScanned", new Dictionary<string, string>() { { "OneMore", "EmptyDict" }, { "Otherwise", "GG" } });

                // After each QR code in multi mode the user is asked whether to add another. No
                // sets IsDone and closes; Yes resumes scanning and refreshes the count.
                if (_multiSelect)
                {
                    AddOrReplaceMelreza(melrezaEntity);
                    if (!await UserDialogs.Instance.ConfirmAsync(AppResources.LabelAddOtherCode, null, AppResources.BoutonYes, AppResources.BoutonNo))
                    {
                        IsDone = true;

                        try
                        {
                            await Navigation.PopPopupAsync();
                        }
                        catch (Exception)
                        {
                            await Navigation.PopAsync();
                        }
                        return;
                    }

                    _scanPage.IsAnalyzing = true;
                    _scanPage.IsScanning = true;
                    MainStackLayout.Children.Remove(_scanPage);
                    MainStackLayout.Children.Add(_scanPage);
                    // Same count text as the barcode path, but it says "QR code" instead of
                    // "code".
                    _overlay.BottomText = $"{AppResources.LabelLectureAuto}\n{_nombreDeQrScanned} QR code{(_nombreDeQrScanned > 1 ? "s" : "")}";
                    MainStackLayout.Children.Remove(_overlay);
                    MainStackLayout.Children.Add(_overlay);
                }
                else
                {
                    // Here Result holds the animal's Id, while the barcode path stores the
                    // national number.
                    Result = melrezaEntity.Id;
                    NumeroDeTroupeau = melrezaEntity.NumeroDeTroupeau;

                    Result = melrezaEntity.Id;

                    try
                    {
                        await Navigation.PopPopupAsync();
                    }
                    catch (Exception)
                    {
                        await Navigation.PopAsync();
                    }
                }


            }
        }

        /// <summary>
        /// Adds the animal only when no listed animal has the same Id. A duplicate leaves both the
        /// list and the counter untouched, and the first entry is kept.
        /// </summary>
        private void AddOrReplaceMelreza(MelrezaEntity melreza)
        {
            var existed = MelrezaList.FirstOrDefault(an => an.Id == melreza.Id);

            if (existed == null)
            {
                _nombreDeQrScanned++;
                MelrezaList.Add(melreza);
            }
        }
    }
}
