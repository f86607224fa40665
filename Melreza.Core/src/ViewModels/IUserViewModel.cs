/*
 * Exposes a settable DemoList of UserEntity items.
 */
using SyneRex.CoreShared.Models;
using System.Collections.Generic;

namespace Melreza.Core.ViewModels
{
    public interface IUserViewModel
    {
        List<UserEntity> DemoList { get; set; }
    }
}
