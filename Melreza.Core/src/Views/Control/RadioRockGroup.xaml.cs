/*
 * Builds a single-choice group of RadioStar controls from a label-to-enum dictionary and places
 * them in Container, whose orientation can be switched. Each radio's Checked event runs
 * Radio_Checked, which leaves one radio checked, stores its value as a SearchOption in
 * TheCheckedOne and then raises the group's own Checked event. MakeItDisappear and MakeItAppear
 * collapse and restore the group with animations that share the height kept in _originalHeight.
 */
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.DependencyInjection;
using SyneRex.CoreShared.Logger;
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Control
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioRockGroup
    {
        private StackOrientation _orientation;
        private Dictionary<string, Enum> _optionList;
        /// <summary>
        /// Kept in the same order the OptionList entries were added; Radio_Checked uses that order
        /// to pick the next radio.
        /// </summary>
        private readonly List<RadioStar> _radioStarList;
        /// <summary>
        /// Stays zero until the first MakeItDisappear call records the laid-out height.
        /// </summary>
        private double _originalHeight;
        public StackOrientation Orientation
        {
            get => _orientation;
            set
            {
                if (value == _orientation)
                {
                    return;
                }

                _orientation = value;
                Container.Orientation = value;
            }
        }
        public event EventHandler Checked;
        public Enumerator.SearchOption TheCheckedOne { get; set; }

        /// <summary>
        /// Has a private getter, so outside code can only set it. Assigning a different dictionary
        /// appends one radio per entry to those already present; assigning the same instance again
        /// does nothing.
        /// </summary>
        public Dictionary<string, Enum> OptionList
        {
            private get => _optionList;
            set
            {
                if (_optionList == value)
                {
                    return;
                }

                _optionList = value;
                foreach (var option in value)
                {
                    var radio = new RadioStar
                    {
                        Text = option.Key,
                        Option = option.Value,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    radio.Checked += Radio_Checked;

                    _radioStarList.Add(radio);

                    Container.Children.Add(radio);
                }
            }
        }

        public RadioRockGroup()
        {
            InitializeComponent();
            _radioStarList = new List<RadioStar>();
        }

        /// <summary>
        /// When a radio becomes checked, all radios are unchecked and it is checked again, so it is
        /// the only selection. When the checked radio turns off, the next one in list order takes
        /// over, wrapping to the first: with A, B, C, turning off C checks A. Options must be
        /// SearchOption values for the casts to succeed, and any failure is posted to the logging
        /// service.
        /// </summary>
        private async void Radio_Checked(object sender, EventArgs e)
        {
            try
            {
                var theRadioInQuestion = (RadioStar)sender;
                if (theRadioInQuestion.IsChecked)
                {
                    TheCheckedOne = (Enumerator.SearchOption)theRadioInQuestion.Option;

                    foreach (var radio in _radioStarList)
                    {
                        radio.Uncheck();
                    }

                    theRadioInQuestion.Check();
                }
                else
                {
                    foreach (var radio in _radioStarList)
                    {
                        radio.Uncheck();
                    }
                    var thatNextOne = _radioStarList
                        .SkipWhile(x => x != theRadioInQuestion)
                        .Skip(1)
                        .FirstOrDefault();
                    if (thatNextOne == null)
                    {
                        thatNextOne = _radioStarList[0];
                    }
                    thatNextOne.Check();

                    TheCheckedOne = (Enumerator.SearchOption)thatNextOne.Option;
                }

                Checked?.Invoke(sender, e);
            }
            catch (Exception exception)
            {
                await AppContainer.Container.Resolve<IAppCenterEventHandlerService>().PostExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Checks the radio at index only when none is checked yet, so an existing choice is never
        /// overridden; an index outside the list throws.
        /// </summary>
        public async Task CheckTheXOne(int index)
        {
            bool nothingFromZeroDegToEnd = _radioStarList.FirstOrDefault(r => r.IsChecked) == null;
            if (nothingFromZeroDegToEnd)
                await _radioStarList[index].Check();
        }

        /// <summary>
        /// Cancels running animations, then shrinks the height to zero while fading out over 250
        /// ms, and hides the group at the end.
        /// </summary>
        public async Task MakeItDisappear()
        {
            if (_originalHeight == 0)
            {
                _originalHeight = Height;
            }
            this.CancelAnimations();
            await Task.WhenAll(
                              this.LayoutTo(new Rectangle(X, Y, Width, 0), 250),
                              this.FadeTo(0, 250)
                              );
            IsVisible = false;
        }

        /// <summary>
        /// Restores the height recorded by MakeItDisappear; if called before any disappearance,
        /// that height is still zero.
        /// </summary>
        public async Task MakeItAppear()
        {
            this.CancelAnimations();
            IsVisible = true;
            await Task.WhenAll(
                              this.LayoutTo(new Rectangle(X, Y, Width, _originalHeight), 250),
                              this.FadeTo(1, 250)
                              );

        }

        /// <summary>
        /// Casts every child of Container to RadioStar. Returns true as soon as one radio is
        /// focused or reports focus through its own check.
        /// </summary>
        public bool AnyOneHasFoundTheFocusByAnyChanceLuckyItByTheWay()
        {
            foreach (var child in Container.Children)
            {
                var radio = (RadioStar)child;
                if (radio.IsFocused || radio.AnyOneHasFoundTheFocusByAnyChanceLuckyItByTheWay())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
