using XmlManagedMsg;

namespace CVGuiMsg
{
    /// <summary>The CommServe's generic reply</summary>
    public class GenericResp
    {
        /// <summary>0 on success</summary>
        public int errorCode { get; set; }
        /// <summary>Error message</summary>
        public string errorMessage { get; set; }
    }

    /// <summary>Asks for the properties of an Exchange client</summary>
    public class GetExchClientPropsReq : ProcessingInfoBase
    {
        /// <summary>The subclient</summary>
        public CvEntitiesMsg.SubClientEntity subclient { get; set; }
        /// <summary>The operation</summary>
        public AppMsg.ExchangeClientOperation opType { get; set; }
    }

    /// <summary>Exchange client properties</summary>
    public class GetExchClientPropsResp
    {
    }
}
