/*
 * Builds a rounded, blue-outlined, transparent button and makes it taller on Android when long
 * text is set. The constructor styles the button before subscribing to PropertyChanged, so the
 * empty Text set in Init never reaches the handler.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Melreza.Core.Common.Scheme;

namespace Melreza.Core.Views.CustomControls
{
    public class DefaultButton : Button, INotifyPropertyChanged
    {
        /// <summary>
        /// Assigns Text only when the new value differs from the current one.
        /// </summary>
        public string TheText
        {
            get { return Text; }
            set
            {
                if (value != Text)
                {
                    Text = value;
                }
            }
        }
        public DefaultButton()
        {
            Init();
            PropertyChanged += DefaultButton_PropertyChanged;
        }

        void Init()
        {
            Text = "";
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            CornerRadius = 10;
            BorderWidth = 1;
            BorderColor = Theme.Blue;
            TextColor = Theme.Blue;
            BackgroundColor = Color.Transparent;
        }

        void DefaultButton_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only a Text change on Android with more than 27 characters sets HeightRequest to
                // 70. For example, 28 characters grows the button and 27 does not. Shorter text
                // set later never restores the height.
                if (
                    e.PropertyName == "Text" &&
                    Device.RuntimePlatform == Device.Android &&
                    !string.IsNullOrEmpty(Text) &&
                    Text.Length > 27)
                {
                    HeightRequest = 70;
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
