/*
 * A user view model that wraps its list load in NotifyTaskCompletion. LoadDataAsync starts inside
 * the constructor, so the load begins as soon as the object is built. LoadDataAsync completes with
 * null, so DemoList's result is null.
 */
using SyneRex.CoreShared.Common;
using SyneRex.CoreShared.Managers;
using SyneRex.CoreShared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melreza.Core.ViewModels
{
    public class UserViewModel_NOTIFYTASKCOMPvs : BaseViewModel, IUserViewModel_NOTIFYTASKCOMPvs
    {
        private IUserManager _userManager;
        public NotifyTaskCompletion<List<UserEntity>> DemoList { get; set; }

        public UserViewModel_NOTIFYTASKCOMPvs(IUserManager userManager)
        {
            _userManager = userManager;
            DemoList = new NotifyTaskCompletion<List<UserEntity>>(LoadDataAsync());
    }

        private async Task<List<UserEntity>> LoadDataAsync()
        {
            return null;
        }
    }
}
