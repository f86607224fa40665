// Stand-in for the Plugin.Permissions package: the IPermissions contract, Permission and PermissionStatus.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }

    public enum Permission
    {
        Camera
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}
