/*
 * Full-page camera scanner that reads a QR code or a Code 128 barcode and returns the value
 * through public properties. The constructor builds the ZXing scanner view and its overlay, then
 * wires the scan event to ScanPage_OnScanResult on the main thread. QR text becomes a
 * MelrezaEntity, enriched from the stored record found by IMelrezaManager. Code 128 text is
 * reshaped by GetBoucleCorrectFormat. In single mode the page stores Result and pops itself; in
 * multi-select mode it gathers entities and asks after each one whether to keep scanning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Models;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Result = ZXing.Result;

namespace Melreza.Core.Views.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]

	public partial class QrLecteur : ContentPage
	{

		private ZXingScannerView _scanPage;
		private MelrezaEntity _sortieEntity;
		private ISortieManager _sortieManager;
		private ZXingDefaultOverlay _overlay;
		/// <summary>
		/// In multi-select mode, scans accumulate in MelrezaList and Result stays null. Otherwise
		/// Result holds a single value and the page closes.
		/// </summary>
		private bool _multiSelect;
		/// <summary>
		/// Counts distinct animals only, because duplicates by Id are not added to MelrezaList.
		/// </summary>
		private int _nombreDeQrScanned;
		/// <summary>
		/// Re-entry guard: the scanner can report frame after frame while a lookup or dialog is
		/// still awaited, so later results are dropped until the finally block clears this flag.
		/// </summary>
		private bool _isHandlingResult;
		private IMelrezaManager _melrezaManager;
		/// <summary>
		/// In single mode, holds the QR entity's Id or the reshaped Code 128 text, typed as object.
		/// </summary>
		public object Result { get; set; }
		/// <summary>
		/// Set once the page is left by back button, disappearing or the final pop, so a caller
		/// waiting on the page knows it can read Result or MelrezaList.
		/// </summary>
		public bool IsDone { get; set; }
		public List<MelrezaEntity> MelrezaList { get; set; }

		public QrLecteur(bool multiSelect = false)
		{
			InitializeComponent();
			Result = null;
			IsDone = false;
			MelrezaList = new List<MelrezaEntity>();
			_multiSelect = multiSelect;
			Icon = "qr.png";
			Title = "";
			_sortieManager = AppContainer.Container.Resolve<ISortieManager>();
			_melrezaManager = AppContainer.Container.Resolve<IMelrezaManager>();

			// Both 1 ms delays make the view analyze frames almost back to back. Only Code 128 and
			// QR are decoded, matching the two branches of the scan handler, and TryInverted also
			// reads light-on-dark codes.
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
					PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.CODE_128, BarcodeFormat.QR_CODE }
				}
			};

			// Results are marshalled onto the main thread because the handler changes views, shows
			// dialogs and navigates.
			_scanPage.OnScanResult += result => Device.BeginInvokeOnMainThread(async () => await ScanPage_OnScanResult(result));
			_overlay = new ZXingDefaultOverlay
			{
				TopText = Melreza.Core.Localisation.AppResources.LabelImmobilisezTelephoneQRCode,
				BottomText = Melreza.Core.Localisation.AppResources.LabelLectureAuto,
				ShowFlashButton = true
			};
			// Each press of the flash button flips the torch state.
			_overlay.FlashButtonClicked += (sender, e) => {
				_scanPage.IsTorchOn = !_scanPage.IsTorchOn;
			};

			MainStackLayout.Children.Add(_scanPage);
			MainStackLayout.Children.Add(_overlay);
		}

		protected override bool OnBackButtonPressed()
		{
			IsDone = true;
			return base.OnBackButtonPressed();
		}

		protected override void OnDisappearing()
		{
			IsDone = true;
			base.OnDisappearing();
		}

		protected override void OnAppearing()
		{
			// Restarts the camera whenever the page is shown.
			_scanPage.IsScanning = true;
			base.OnAppearing();
		}

		private async Task ScanPage_OnScanResult(Result result)
		{
			if (_isHandlingResult)
			{
				return;
			}
			_isHandlingResult = true;
			try
			{
				// Camera and analysis stop while a result is handled, so no second code is read
				// during the lookup or the dialog.
				_scanPage.IsAnalyzing = false;
				_scanPage.IsScanning = false;

				if (result.BarcodeFormat == BarcodeFormat.QR_CODE)
				{
					MelrezaEntity melreza = new MelrezaEntity(result.Text);
					// Herd number and passport version are copied from any stored record with the
					// same Id; if none is found, the entity keeps what was parsed from the text.
					var knownMelreza = await _melrezaManager.GetOne(melreza.Id);
					if (knownMelreza != null)
					{
						melreza.NumeroDeTroupeau = knownMelreza.NumeroDeTroupeau;
						melreza.NumeroVersionPasseport = knownMelreza.NumeroVersionPasseport;
					}
					if (melreza == null)
					{
						return;
					}

					Analytics.TrackEvent("MelrezaQrScanned", new Dictionary<string, string> {
							{ "OneMore", "EmptyDict" }
						});

					// Yes resumes scanning and refreshes the count; No marks the page done and
					// closes it.
					if (_multiSelect)
					{
						AddOrReplaceMelreza(melreza);

						if (await UserDialogs.Instance.ConfirmAsync(Melreza.Core.Localisation.AppResources.LabelAddOtherCode, null, Melreza.Core.Localisation.AppResources.BoutonYes, Melreza.Core.Localisation.AppResources.BoutonNo))
						{
							_scanPage.IsAnalyzing = true;
							_scanPage.IsScanning = true;
							// update le layout
							MainStackLayout.Children.Remove(_scanPage);
							MainStackLayout.Children.Add(_scanPage);
							// Appends the running count under the usual label, e.g. 1 gives "1 QR
							// code" and 3 gives "3 QR codes".
							_overlay.BottomText = $"{Melreza.Core.Localisation.AppResources.LabelLectureAuto}\n{_nombreDeQrScanned} QR code{(_nombreDeQrScanned > 1 ? "s" : "")}";
							MainStackLayout.Children.Remove(_overlay);
							MainStackLayout.Children.Add(_overlay);
							return;
						}
						IsDone = true;
						await Navigation.PopAsync();
						return;
					}
					// Single mode hands back only the Id and closes the page.
					Result = melreza.Id;
					await Navigation.PopAsync();
					return;
				}
				if (result.BarcodeFormat == BarcodeFormat.CODE_128)
				{
					// Code 128 barcodes skip the entity lookup.
					Result = GetBoucleCorrectFormat(result.Text);
					await Navigation.PopAsync();
					return;
				}
				// Any other format gets an alert, and the finally block then resumes scanning for
				// another try.
				await UserDialogs.Instance.AlertAsync("Une erreur de lecture est survenue veuillez réessayer");
			}
			catch (Exception exc)
			{
				// Failures are reported to App Center rather than shown to the user.
				await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exc);
			}
			finally
			{
				// Runs on every exit path, including the early returns, so the guard is released
				// and the camera restarted.
				_scanPage.IsAnalyzing = true;
				_scanPage.IsScanning = true;
				_isHandlingResult = false;
			}
		}

		/// <summary>
		/// Linear search by Id: a code scanned again is ignored, and the first entity read is kept.
		/// </summary>
		private void AddOrReplaceMelreza(MelrezaEntity melreza)
		{
			if (MelrezaList.FirstOrDefault(an => an.Id == melreza.Id) == null)
			{
				_nombreDeQrScanned++;
				MelrezaList.Add(melreza);
			}
		}


		/// <summary>
		/// Splits the text after its third character, logs both parts as an analytics event and
		/// returns them joined. For example, "ABC123" gives prefix "ABC" and rest "123", and
		/// returns "ABC123".
		/// </summary>
		private string GetBoucleCorrectFormat(string resultat)
		{
			try
			{
				string bouclesansCodepays = resultat.Substring(3);
				string CodePays = resultat.Substring(0, 3);
				if (CodePays == "BE" || CodePays == "LU" || CodePays == "NL")
					bouclesansCodepays = resultat.Substring(4);
			
				Analytics.TrackEvent("MelrezaCodeBarScanned", new Dictionary<string, string> {
					{ "CodePays", CodePays },
					{ "boucleSansCodePays", bouclesansCodepays },
				});
				return  CodePays + bouclesansCodepays;
			}
			catch (Exception)
			{
				// Reached when the text is shorter than three characters, since both Substring
				// calls then throw. The exception is posted, and the text after its first two
				// characters is returned.
				AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(new Exception("Code pays ISO numero " + resultat.Substring(0, 3) + " not found in europe..."));
				return resultat.Substring(2);
			}
		}


	}
}
