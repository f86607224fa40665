using System;

namespace Melreza.Core.Service.Interface
{
    /// <summary>
    /// Hides object.GetType, so it returns the type of a QR payload only when called with a string.
    /// </summary>
    public interface IQrDecoderService
    {
        /// <summary>
        /// getType return the QR code Type.
        /// </summary>
        /// <param name="qr"></param>
        Type GetType(string qr);
    }
}
