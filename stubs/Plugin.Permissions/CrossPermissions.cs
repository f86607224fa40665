// Stand-in for the Plugin.Permissions package: CrossPermissions, the permissions of the simulated phone.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    /// <summary>
    /// The user of the simulated phone has granted the camera. Statuses holds each permission's
    /// answer and may be changed (a test sets Denied); a request gives the answers held, as a user
    /// who does not change his mind.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        public Dictionary<Permission, PermissionStatus> Statuses { get; } = new Dictionary<Permission, PermissionStatus>
        {
            { Permission.Camera, PermissionStatus.Granted }
        };

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(Statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var resultats = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions.Distinct())
            {
                resultats[permission] = await CheckPermissionStatusAsync(permission);
            }
            return resultats;
        }
    }
}
