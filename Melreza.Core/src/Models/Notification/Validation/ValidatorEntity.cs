/*
 * Carries the outcome of one field check: field name, value, message, a validity flag and a list
 * of id strings.
 */
using System.Collections.Generic;

namespace Melreza.Core.Models.Notification.Validation
{
    public class ValidatorEntity
    {
        public string FieldName { get; set; }
        public string Value { get; set; }
        public string Message { get; set; }
        public bool IsValid { get; set; }
        public List<string>IdList { get; set; }

        public ValidatorEntity()
        {
            // Created empty, so ids can be added without a null check.
            IdList = new List<string>();
        }
    }
}
