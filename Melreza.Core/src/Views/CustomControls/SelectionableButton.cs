/*
 * Toggle button carrying an object id: each click flips IsSelected and swaps the background
 * between white and the theme blue.
 */
using System;
using Melreza.Core.Common.Scheme;
using SyneRex.CoreShared.Models;
using Xamarin.Forms;

namespace Melreza.Core.Views.CustomControls
{
    class SelectionableButton : Button
    {
        public string ObjectId { get; set; }
        public bool IsSelected { get; set; }
        public SelectionableButton()
        {
            Init();
        }

        public SelectionableButton(string obj)
        {
            Init();
            ObjectId = obj;
        }
       

        /// <summary>
        /// Shared by both constructors, so each button starts white and unselected with one click
        /// handler.
        /// </summary>
        private void Init()
        {
            Text = "";
            FontSize = 18;
            BackgroundColor = Color.White;
            BorderRadius = 5;
            BorderWidth = 1;
            BorderColor = Color.FromHex("#008080");
            TextColor = Color.Black;
            IsSelected = false;
            Clicked += Selected;
        }

        /// <summary>
        /// Can be called with no arguments to toggle from code; it flips the state rather than
        /// setting it.
        /// </summary>
        public void Selected(object sender = null, EventArgs e = null)
        {
            if (IsSelected)
            {
                BackgroundColor = Color.White;
                IsSelected = false;
            }
            else
            {
                BackgroundColor = Theme.Blue;
                IsSelected = true;
            }
        }



    }
}
