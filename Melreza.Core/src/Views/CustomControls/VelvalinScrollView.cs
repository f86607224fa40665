/*
 * ScrollView subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace Melreza.Core.Views.CustomControls
{
    class VelvalinScrollView : ScrollView
    {
        
    }
}
