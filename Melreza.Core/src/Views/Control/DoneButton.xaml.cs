namespace Melreza.Core.Views.Control
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// The done button class
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoneButton : Button
    {
        /// <summary>
        /// The text
        /// </summary>
        private string _text;

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public new string Text
        {
            get
            {
                return this._text;
            }

            set
            {
                // Only this field is set; the base Button text from the XAML resource is hidden,
                // not changed, so the visible label stays the same.
                if (value != this._text)
                {
                    this._text = value;
                }
            }
        }

        /// <summary>
        /// When done event handler
        /// </summary>
        public event EventHandler WhenDone;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoneButton"/> class.
        /// </summary>
        public DoneButton()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Called when [done tapped].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void Done_Tapped(object sender, EventArgs e)
        {
            // Raised on every click; with no subscribers nothing happens.
            this.WhenDone?.Invoke(this, e);
        }
    }
}
