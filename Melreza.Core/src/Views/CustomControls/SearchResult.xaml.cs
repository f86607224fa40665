/*
 * List cell that shows a user's name next to a label for that user's type.
 */
using System;
using System.Collections.ObjectModel;
using SyneRex.CoreShared.Common.Constant;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Melreza.Core.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResult : ViewCell
    {
        public ObservableCollection<string> Items { get; set; }

        public SearchResult(string name, Enumerator.UserType userType)
        {
            InitializeComponent();

            Nom.Text = name;
            // Only the enum name's text before its first space is passed to Constant.UserType,
            // which supplies the label.
            TypeUser.Text = Constant.UserType(userType.ToString().Split(' ')[0]);
        }
    }
}
