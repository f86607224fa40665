/*
 * A minimal view model that exposes a settable DemoList of UserEntity and has no loading logic.
 */
using SyneRex.CoreShared.Models;
using System.Collections.Generic;

namespace Melreza.Core.ViewModels
{
    public class UserViewModel : BaseViewModel, IUserViewModel
    {
        public List<UserEntity> DemoList { get; set; }
        public UserViewModel()
        {

        }
    }
}
