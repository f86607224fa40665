/*
 * A tab header whose setters push title, icon and active state straight into its XAML children,
 * skipping unchanged values. A tap activates it and then raises Touched.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;

namespace Melreza.Core.Views.Pages.Operation.OperationCenter.Control
{
	[XamlCompilation(XamlCompilationOptions.Compile)] 
	public partial class TabTitle : StackLayout
	{
		string _title;
		bool _isActive;
		string _icon;

		public event EventHandler Touched;

		public string Title
		{
			set
			{
				if (value != _title)
				{
					_title = value;
					TitleText.Text = value;
				}
			}
			get
			{
				return _title;
			}
		}

		public bool IsActive
		{
			set
			{
				if (value != _isActive)
				{
					_isActive = value;

					if (value == true)
					{
						// The colour is swapped by renaming "gray" to "green" in the icon path, so
						// Icon must be set before IsActive changes, or the null _icon throws.
						IconSource.Source = _icon.Replace("gray", "green");
						TitleText.TextColor = Theme.Green;
						Indicator.Color = Theme.Green;
					}
					else
					{
						Indicator.Color = Color.Transparent;
						TitleText.TextColor = Color.Gray;
						IconSource.Source = _icon.Replace("green", "gray");
					}
				}
			}
			get
			{
				return _isActive;
			}
		}

		public string Icon
		{
			set
			{
				if(value != _icon)
				{
					_icon = value;
					IconSource.Source = value;
				}
			}
			get
			{
				return _icon;
			}
		}

		public TabTitle()
		{
			InitializeComponent();
		}

		void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			// A tap never deactivates a tab, so clearing IsActive is left to code outside this
			// class.
			if (_isActive == false)
			{
				IsActive = !_isActive;
			}

			// Fires on every tap, even when the tab was already active.
			Touched?.Invoke(this, e);
		}
	}
}
