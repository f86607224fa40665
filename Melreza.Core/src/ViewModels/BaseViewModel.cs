/*
 * An empty abstract base for the view models, with a protected constructor so only derived classes
 * create it.
 */
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.Common.Enum;
using SyneRex.CoreShared.Helpers;
using SyneRex.CoreShared.Logger;
using SyneRex.CoreShared.Services;
using Xamarin.Forms;

namespace Melreza.Core.ViewModels
{
    public abstract class BaseViewModel
    {
        protected BaseViewModel()
        {
        }
    }
}
