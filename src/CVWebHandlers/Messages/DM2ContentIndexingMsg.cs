using System.Collections.Generic;
using XmlManagedMsg;

namespace DM2ContentIndexingMsg
{
    /// <summary>Generic reply; errList is null on success</summary>
    public class GenericResp
    {
        /// <summary>The errors</summary>
        public List<Error> errList { get; set; }
    }

    /// <summary>An error</summary>
    public class Error
    {
        /// <summary>Error code</summary>
        public int errorCode { get; set; }
        /// <summary>Error message</summary>
        public string errLogMessage { get; set; }
    }

    /// <summary>An Outlook command</summary>
    public class DM2CmdBasicInfo
    {
        /// <summary>Command id (0 for a new one)</summary>
        public int cmdid { get; set; }
        /// <summary>Command name</summary>
        public string name { get; set; }
        /// <summary>What the command runs</summary>
        public string command { get; set; }
        /// <summary>The web service URL that the command calls back</summary>
        public string webServiceURL { get; set; }
    }

    /// <summary>Adds or updates a command</summary>
    public class DM2CmdInsertReq : ProcessingInfoBase
    {
        /// <summary>The command</summary>
        public DM2CmdBasicInfo basicInfo { get; set; }
        /// <summary>Add or update</summary>
        public CommonMsg.OperationType opType { get; set; }
    }

    /// <summary>Deletes commands</summary>
    public class DM2CmdDeleteReq : ProcessingInfoBase
    {
        /// <summary>Their ids</summary>
        public List<int> cmdids { get; set; }
    }

    /// <summary>Asks for a command</summary>
    public class DM2CmdGetReq : ProcessingInfoBase
    {
        /// <summary>Its id</summary>
        public int cmdid { get; set; }
    }

    /// <summary>Runs a command</summary>
    public class DM2CmdRunReq : ProcessingInfoBase
    {
        /// <summary>Its id</summary>
        public int cmdid { get; set; }
        /// <summary>The web service URL that the command calls back</summary>
        public string webServiceURL { get; set; }
    }

    /// <summary>A command</summary>
    public class DM2CmdInfo
    {
        /// <summary>The command</summary>
        public DM2CmdBasicInfo basicInfo { get; set; }
        /// <summary>Set when it could not be had</summary>
        public Error error { get; set; }
    }

    /// <summary>A command to edit</summary>
    public class DM2CmdEditResponse
    {
        /// <summary>The command</summary>
        public DM2CmdBasicInfo basicInfo { get; set; }
        /// <summary>Set when it could not be had</summary>
        public Error error { get; set; }
    }

    /// <summary>Asks for the content indexing preview of items</summary>
    public class DM2GetPreviewReq : ProcessingInfoBase
    {
        /// <summary>The items</summary>
        public List<string> items { get; set; }
    }

    /// <summary>The previews, in the order of the items</summary>
    public class DM2GetPreviewResp
    {
        /// <summary>One HTML page per item</summary>
        public List<string> previews { get; set; }
    }
}
