namespace Melreza.Core.Views.Control
{
    using System;
    using System.Threading.Tasks;
    using Melreza.Core.Common.Scheme;
    using Melreza.Core.Models;
    using Melreza.Core.Views.CustomControls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// The melreza selectable class
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MelrezaSelectable : ContentView
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected { get; set; } = false;

        /// <summary>
        /// Gets the melreza button.
        /// </summary>
        /// <value>
        /// The melreza button.
        /// </value>
        public FoldableButton MelrezaButton { get; }

        /// <summary>
        /// The selected unselected
        /// </summary>
        public EventHandler SelectedUnselected { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MelrezaSelectable"/> class.
        /// </summary>
        /// <param name="melreza">The melreza.</param>
        public MelrezaSelectable(MelrezaEntity melreza)
        {
            this.InitializeComponent();

            // The button is built in code because it needs the animal, so it is added after
            // InitializeComponent creates the stack.
            this.MelrezaButton = new FoldableButton(melreza, false);
            this.MelrezaButtonStack.Children.Add(this.MelrezaButton);
        }

        /// <summary>
        /// Handles the Tapped event of the SelectUnselect control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private async void SelectUnselect_Tapped(object sender, EventArgs e)
        {
            // Stops any running scale animation so a quick second tap starts from the current
            // scale instead of queueing behind it.
            this.RadioSelected.CancelAnimations();
            this.SelectedUnselected?.Invoke(this, e);
            // Animates from the state held before the tap; the handler has already run, so it also
            // sees the old IsSelected value.
            await this.MarkItAsSelectedOrNot(this.IsSelected);
        }

        /// <summary>
        /// Marks it as selected or not.
        /// </summary>
        /// <param name="ShouldSelect">if set to <c>true</c> [should select].</param>
        /// <returns></returns>
        internal async Task MarkItAsSelectedOrNot(bool ShouldSelect)
        {
            // The argument is the current state, not the target: true animates the mark away and
            // false animates it in. IsSelected flips before the animation, so a second tap while it
            // runs sees the new state.
            if (ShouldSelect)
            {
                this.IsSelected = false;
                await this.RadioSelected.ScaleTo(1.5, 250);
                // Pops to 1.5 for 250 ms, then shrinks to 0 in 150 ms, hiding the mark as the XAML
                // starts it.
                await this.RadioSelected.ScaleTo(0, 150);
                this.MelrezaButton.UpdateBorderColor(Theme.Blue);
            }
            else
            {
                this.IsSelected = true;
                await this.RadioSelected.ScaleTo(1.5, 150);
                // Pops to 1.5 in 150 ms, then settles at 1 over 250 ms so the selected mark stays
                // visible.
                await this.RadioSelected.ScaleTo(1, 250);
                this.MelrezaButton.UpdateBorderColor(Theme.Red);
            }
        }
    }
}
