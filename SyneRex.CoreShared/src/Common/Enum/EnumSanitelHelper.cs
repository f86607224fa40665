/*
 * Holds TransportAnimalSubtype, a plain enum nested in EnumSanitelHelper. Its fifteen members take
 * the values 0 to 14 in source order, so inserting or reordering a member changes the number of
 * every member after it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyneRex.CoreShared.Common.Enum
{
    public class EnumSanitelHelper
    {
        public enum TransportAnimalSubtype
        {
            SLSLG,
            HAPV,
            POPE,
            HAPO,
            HAVOV,
            HAVOL,
            VOVVV,
            VOLVL,
            HASO,
            SOSEV,
            ROOST,
            MOLT,
            IDPE,
            IDNPE,
            IDPV
        }
    }
}
