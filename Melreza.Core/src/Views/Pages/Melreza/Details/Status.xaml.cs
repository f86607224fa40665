/*
 * A page that shows a status record's fields as labels. The constructor sets placeholder text and
 * then fills the labels from the status it was given. OnAppearing downloads the status by id
 * through IStatusManager when none was given or its Status text is blank, then fills the labels
 * again. Init only overwrites a label when its source value is not blank, so placeholders stay
 * otherwise. Exceptions from the download and from filling are posted to the event handler service
 * instead of being thrown.
 */
using System.Threading.Tasks;
using Autofac;
using Melreza.Core.BU.Interface;
using Melreza.Core.Localisation;
using Melreza.Core.Models;
using Acr.UserDialogs;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Melreza.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Status : ContentPage
    {
        private Models.StatusEntity _status;
        private string _id;
        /// <summary>
        /// status may be null; id is only used by OnAppearing to download the record when status is
        /// missing or incomplete.
        /// </summary>
        public Status(StatusEntity status, string id)
        {
            _status = status;
            _id = id;
            Title = "Status";
            Icon = "statussmall.png";
            InitializeComponent();
            // Must follow InitializeComponent, which creates the labels, and come before Init so
            // the placeholders do not overwrite loaded values.
            InitVisual();

            Init();
        }
        private void InitVisual()
        {
            StatusIBRTitle.Text = AppResources.LabelStatusIBR;
            StatusIBR.Text = AppResources.LabelUnknown;
            StatusIBRATitle.Text = AppResources.LabelStatusIBRA;
            StatusIBRA.Text = AppResources.LabelUnknown;
            StatusBVDTitle.Text = AppResources.LabelStatusBVD;
            StatusBVD.Text = AppResources.LabelUnknown;
            GeneralStatusTitle.Text = AppResources.LabelStatut;
            GeneralStatus.Text = AppResources.LabelUnknown;
            StatusImmibiliseTitle.Text = AppResources.LabelImmobiliteStatuts;
            StatusImmibilise.Text = AppResources.BoutonNo;
            StatusImmibilise.TextColor = Color.Black;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Checked on every appearance, so if a download fails and leaves _status null, the
            // next appearance tries again.
            if (_status == null || string.IsNullOrWhiteSpace(_status.Status))
            {
                UserDialogs.Instance.ShowLoading();
                // Awaited so the UI thread stays free; running it on the pool keeps the
                // await inside Download off the UI context.
                try
                {
                    _status = await Task.Run(() => AppContainer.Container.Resolve<IStatusManager>().Download<MelrezaEntity>(_id));
                }
                catch (System.Exception exception)
                {
                    // On failure _status keeps its earlier value, and Init below still runs with
                    // it.
                    AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);
                }
            }

            // Runs whether or not a download happened; running it again on the same data gives the
            // same labels.
            Init();

            UserDialogs.Instance.HideLoading();
        }

        private void Init()
        {
            try
            {
                if (_status != null)
                {
                    if (!string.IsNullOrWhiteSpace(_status.BVD))
                    {
                        StatusBVD.Text = _status.BVD;
                    }
                    if (!string.IsNullOrWhiteSpace(_status.BVDString))
                    {
                        StatusBVDString.IsVisible = true;
                        StatusBVDString.Text = _status.BVDString;
                    }
                    // StatusIBRCode also gets IBR here, and the block below sets it again and
                    // colours it whenever IBR is not blank.
                    if (!string.IsNullOrWhiteSpace(_status.IBRString))
                    {
                        StatusIBR.Text = _status.IBRString;
                        StatusIBRCode.Text = _status.IBR;
                        StatusIBR.TextColor = Color.DarkSeaGreen;
                    }

                    if (!string.IsNullOrWhiteSpace(_status.IBR))
                    {
                        StatusIBRCode.Text = _status.IBR;
                        StatusIBRCode.TextColor = Color.DarkSeaGreen;
                    }
                    if (!string.IsNullOrWhiteSpace(_status.IBRA))
                    {
                        StatusIBRA.Text = _status.IBRA;
                    }
                    if (!string.IsNullOrWhiteSpace(_status.IBRAString))
                    {
                        StatusIBRAString.IsVisible = true;
                        StatusIBRAString.Text = _status.IBRAString;
                    }

                    if (!string.IsNullOrWhiteSpace(_status.Status))
                    {
                        GeneralStatus.Text = _status.Status;
                    }

                    // Placed after the general status so that, when ImmobilityStatus equals
                    // "IMMTR", this red label replaces any Status text set just above.
                    if (_status.ImmobilityStatus == "IMMTR")
                    {
                        GeneralStatus.Text = AppResources.LabelImmobiliteStatuts;
                        GeneralStatus.TextColor = Color.Red;
                    }
                }
                // Runs even when _status is null, so the BVD label turns green over its
                // placeholder too.
                StatusBVD.TextColor = Color.DarkSeaGreen;
            }
            catch (System.Exception exception)
            {
                AppContainer.Container.Resolve <IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
        }
    }
}
