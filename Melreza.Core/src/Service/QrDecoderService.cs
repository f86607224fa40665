/*
 * Maps a QR payload to a model type by its leading token.
 */
using SyneRex.CoreShared.Common.Enum;
using Melreza.Core.Service.Interface;
using System;

namespace Melreza.Core.Service
{
    public class QrDecoderService : IQrDecoderService
    {
        public Type GetType(String qr)
        {
            // Splits on either '|' or ';' and compares the first piece exactly. For example,
            // "DealEntity|..." yields DealEntity, while an unrecognised or differently cased token
            // returns null.
            var arguments = qr.Split('|', ';');
            if (arguments.Length > 0)
            {
                string key = arguments[0];

                if (nameof(Models.Deal.DealEntity) == key)
                {
                    return typeof(Models.Deal.DealEntity);
                }
                else if (nameof(Models.MelrezaEntity) == key)
                {
                    return typeof(Models.MelrezaEntity);
                }
            }
            return null;
        }
    }
}
