/*
 * Shows a string as a tappable frame that can be selected or cleared. The text is split into a
 * black prefix and a four-character suffix. A tap flips IsSelected, and the setter then runs a
 * short pulse animation before recoloring the frame blue or transparent.
 */
using Melreza.Core.Common.Scheme;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoucleFrame : ContentView
    {
        public string Boucle;

        /// <summary>
        /// Backing field for IsSelected; only the setter should change it, because the setter is
        /// what triggers the visual update.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Setting the same value again does nothing, so no animation replays.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    if (_isSelected)
                    {
                        SelectIt();
                    }
                    else
                    {
                        UnSelectIt();
                    }
                }
            }
        }

        public BoucleFrame(string boucle, bool WithTap = true)
        {
            InitializeComponent();
            Boucle = boucle;
            // For example, "ABCD1234" gives the prefix "ABCD" and the suffix "1234". Input shorter
            // than four characters makes Substring throw.
            Prefix.Text = boucle.Substring(0, boucle.Length - 4);
            Suffix.Text = boucle.Substring(boucle.Length-4, 4);
            Prefix.TextColor = Color.Black;
            Suffix.TextColor = Color.Black;
            // Pass false to show the frame without the built-in toggle; AddTapEvent can still
            // attach other handlers.
            if (WithTap)
            {
                AddTapEvent(Tap_Tapped);
            }
        }

        internal void AddTapEvent(EventHandler action)
        {
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            tgr.Tapped += action;
            GestureRecognizers.Add(tgr);
        }

        private void Tap_Tapped(object sender, EventArgs e)
        {
            IsSelected = !IsSelected;
        }

        private async void SelectIt()
        {
            await UpdateView(Theme.Blue);
        }

        private async System.Threading.Tasks.Task UpdateView(Color color)
        {
            // Cancelling first stops an earlier pulse from overlapping this one when taps come
            // quickly.
            this.CancelAnimations();
            // The container grows to 1.2 and shrinks back, 25 ms each way. The colors change only
            // after both scales finish.
            await MainContainer.ScaleTo(1.2, 25);
            await MainContainer.ScaleTo(1, 25);
            ExtContainer.OutlineColor = color;
            ExtContainer.BackgroundColor = color;
            Container.OutlineColor = color;
        }

        private async void UnSelectIt()
        {
            await UpdateView(Color.Transparent);
        }
    }
}
