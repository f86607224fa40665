using System.Collections.Generic;
using System.Linq;

namespace SyneRex.CoreShared.Models
{
    /// <summary>
    /// Untyped form of the JSON reply. Meta is a list of string maps here, while the generic form
    /// keeps it as a plain object.
    /// </summary>
    public class StandardJsonResponse
    {
        public object Data { get; set; }
        
        public List<Error> Errors { get; set; }
        
        public List<Dictionary<string, string>> Meta { get; set; }
    }
    
    public class StandardJsonResponse<T>
    {
        public T Data { get; set; }

        public List<Error> Errors { get; set; }
        
        public object Meta { get; set; }

        private bool? _success;

        /// <summary>
        /// A reply counts as successful when Errors is null or empty, whatever Data holds, until
        /// the caller sets the outcome of its own follow-up work.
        /// </summary>
        public bool Success { get => _success ?? (Errors == null || !Errors.Any()); set => _success = value; }
    }

    /// <summary>
    /// An error entry from the JSON reply, with a code, a title and a detail.
    /// </summary>
    public class Error
    {
        public string Code { get; set; }

        public string Title { get; set; }

        public string Detail { get; set; }
    }
}
