/*
 * A tappable radio-style option whose checked state is shown by bolding its label and scaling an
 * indicator element up to full size or down to nothing. A tap toggles the state, awaits the
 * animation, then raises Checked; setting IsChecked in code runs the same animations without
 * raising it. Option holds an enum value callers can read back.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioStar : ContentView
    {
        bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // The field changes before any animation starts, so the getter reports the new
                // state at once; the animation is started but not awaited.
                if (value != _isChecked)
                {
                    _isChecked = value;
                    if (value)
                    {
                        Check();
                    }
                    else
                    {
                        Uncheck().ConfigureAwait(false);
                    }
                }
            }
        }

        string _text;
        /// <summary>
        /// Assigning a new value also copies it into the Select element's Text.
        /// </summary>
        public string Text { get { return _text; } set { if (value != _text) { _text = value; Select.Text = value; } } }
        public Enum Option { get; set; }
        public event EventHandler Checked;

        public RadioStar ()
		{
			InitializeComponent ();
		}

        private async void SelectUnselect_Tapped(object sender, EventArgs e)
        {
            if (_isChecked)
            {
               await Uncheck();
            }else
            {
               await Check();
            }

            // Raised after either a check or an uncheck, with the tapped element as sender rather
            // than this view.
            Checked?.Invoke(sender, e);
               
        }

        public async Task Uncheck()
        {
            Select.FontAttributes = FontAttributes.None;
            // Overshoots to 1.5 over 250 ms, then shrinks to 0 over 150 ms; the field is cleared
            // only after both finish.
            await RadioSelected.ScaleTo(1.5, 250);
            await RadioSelected.ScaleTo(0, 150);
            _isChecked = false;

        }

        public async Task Check()
        {
            Select.FontAttributes = FontAttributes.Bold;
            // Overshoots to 1.5 over 150 ms, then settles at 1 over 250 ms before the field is
            // set.
            await RadioSelected.ScaleTo(1.5, 150);
            await RadioSelected.ScaleTo(1, 250);
            _isChecked = true;
        }

        internal bool AnyOneHasFoundTheFocusByAnyChanceLuckyItByTheWay()
        {
            // True if any of the three child elements currently has focus.
            return Radio.IsFocused || RadioSelected.IsFocused || Select.IsFocused;
        }
    }
}
