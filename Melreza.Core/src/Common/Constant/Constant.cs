/*
 * Maps server error codes to localised alert texts for display. Each call builds a new dictionary
 * from AppResources, and a null resource becomes an empty string.
 */
using Melreza.Core.Localisation;
using System.Collections.Generic;

namespace Melreza.Core.Common.Constant
{
    public static class Constant
    {
        public static Dictionary<string, string> CodeError()
        {
            // A duplicate key in this initializer would throw ArgumentException on every call,
            // because each entry goes through Add.
            return new Dictionary<string, string>()
            {
                { "MotherAlreadyNakedNineOrSirMonthAgo", AppResources.AlertMotherHasGivenBirthTooRecently ?? "" },
                { "MotherWasNotPartOfThisHeard", AppResources.AlertMotherNotInTroupeauAtThisTime ?? "" },
                { "StatusImmobilized", AppResources.AlertMelrezaImmobilise ?? "" },
                { "TransporterIsNotAmobileUser", AppResources.AlertTransporterIsNotOnMobile ?? "" } 
            };
        }
    }
}
