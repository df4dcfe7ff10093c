using System.Collections.Generic;

namespace DM2ContentIndexingDataContract
{
    /// <summary>Names an email and its attachments</summary>
    public class CVSearchFilter
    {
        /// <summary>The email</summary>
        public string emailId { get; set; }
        /// <summary>Its attachments</summary>
        public List<string> attachments { get; set; } = new List<string>();
    }
}
