using SyneRex.CoreShared.Common.Enum;

namespace Melreza.Core.Service.Interface
{
    /// <summary>
    /// Turns device sleep mode on or off.
    /// </summary>
    public interface ISwitchIdleService
    {
        /// <summary>
        /// Set the Sleep mode Enabled.
        /// </summary>
        /// <param name="state"></param>
        void SwitchIt(bool state);
    }
}
