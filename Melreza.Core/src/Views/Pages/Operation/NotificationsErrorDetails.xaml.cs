/*
 * Lists validation errors. The title holds the error count. For each error the page adds a gray
 * code label, a black description label and a thin blue separator line to MainStackLayout.
 */
using Melreza.Core.Common.Scheme;
using Melreza.Core.Localisation;
using Melreza.Core.Models.Notification.Response;
using Melreza.Core.Views.CustomControls;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.Pages.Operation {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsErrorDetails : ContentPage {
        public NotificationsErrorDetails(List<MessageSanitrace> errorList) {
            this.InitializeComponent();
            // The count is joined directly to the lowercased GenericError text with no space,
            // followed by "..."; an empty list gives a title starting with "0" and a page with no
            // rows.
            this.Title = errorList.Count.ToString() + AppResources.GenericError.ToLower() + "...";
            NavigationPage.SetTitleIcon((BindableObject)this, (FileImageSource)"camion_blanc.png");
            foreach (MessageSanitrace error in errorList) {
                DetailLabel detailLabel1 = new DetailLabel();
                detailLabel1.TextColor = Color.Gray;
                detailLabel1.Text = error.Code;
                DetailLabel detailLabel2 = detailLabel1;
                DetailLabel detailLabel3 = new DetailLabel();
                detailLabel3.TextColor = Color.Black;
                detailLabel3.Text = error.Description;
                DetailLabel detailLabel4 = detailLabel3;
                // A 1-unit-high box serves as the divider after each code and description pair.
                BoxView boxView = new BoxView();
                boxView.Color = Theme.Blue;
                boxView.HeightRequest = 1.0;
                // Adding in this order puts each error's code above its description, with the
                // divider last.
                this.MainStackLayout.Children.Add((View)detailLabel2);
                this.MainStackLayout.Children.Add((View)detailLabel4);
                this.MainStackLayout.Children.Add((View)boxView);
            }
        }
    }
}
