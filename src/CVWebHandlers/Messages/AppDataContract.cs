using System.Collections.Generic;

namespace AppDataContract
{
    /// <summary>Generic reply</summary>
    public class GenericResp
    {
        /// <summary>0 on success</summary>
        public int errorCode { get; set; }
        /// <summary>Error message</summary>
        public string errorMessage { get; set; }
    }

    /// <summary>An email to send</summary>
    public class EmailAppPreview
    {
        /// <summary>Recipients' addresses</summary>
        public List<string> recipients { get; set; } = new List<string>();
        /// <summary>Subject</summary>
        public string subject { get; set; }
        /// <summary>Body</summary>
        public string body { get; set; }
    }

    /// <summary>Mailboxes found</summary>
    public class EmailAppRecipientsList
    {
        /// <summary>The mailboxes</summary>
        public List<EmailAppRecipient> recipients { get; set; } = new List<EmailAppRecipient>();
    }

    /// <summary>A mailbox</summary>
    public class EmailAppRecipient
    {
        /// <summary>Display name</summary>
        public string name { get; set; }
        /// <summary>Address</summary>
        public string address { get; set; }
    }
}
