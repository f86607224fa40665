/*
 * Shows a status entity's BVD, IBR and general status as labelled text, red when blocked and
 * blue-green otherwise. Once attached to a parent, it sets a thumb image and scales in the Store
 * and Thumb elements.
 */
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.Models;

namespace Melreza.Core.Views.Control
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class ShortStatusStack : StackLayout
    {
        private StatusEntity _status;
        private bool _isBlocked;

        public ShortStatusStack(StatusEntity status)
        {
            InitializeComponent();
            _status = status;
            // Blocked state is read once here, so later changes to the entity neither recolour the
            // labels nor change the thumb image.
            _isBlocked = _status.IsBlocked();
            BVD.Text = $"{AppResources.LabelBVD}-{_status.BVDString}";
            BVD.TextColor = _isBlocked ? Theme.Red : Theme.BlueGreen;
            IBR.Text = $"{AppResources.LabelIBR}-{_status.IBRString}";
            IBR.TextColor = _isBlocked ? Theme.Red : Theme.BlueGreen;
            GeneralStatus.Text = $"{AppResources.LabelStatut}-{_status.Status}";
            GeneralStatus.TextColor = _isBlocked ? Theme.Red : Theme.BlueGreen;
        }

        protected async override void OnParentSet()
        {
            base.OnParentSet();
            Device.BeginInvokeOnMainThread(() =>
            {
                Thumb.Source = _isBlocked ? "tumbdown.png" : "tumbup.png";
            });
            // The two animations run in sequence, each over 250 milliseconds, with Thumb starting
            // only after Store finishes.
            await Store.ScaleTo(1, 250);
            await Thumb.ScaleTo(1,250);
        }
        
    }
}
