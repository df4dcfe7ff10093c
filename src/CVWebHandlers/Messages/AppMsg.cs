using CvEntitiesMsg;
using XmlManagedMsg;

namespace AppMsg
{
    /// <summary>What is asked of an Exchange client</summary>
    public enum ExchangeClientOperation
    {
        /// <summary>Read its properties</summary>
        GET,
        /// <summary>Update its properties</summary>
        UPDATE
    }

    /// <summary>Asks for the Exchange clients</summary>
    public class GetAdminConsoleExchangeClientsReq : ProcessingInfoBase
    {
        /// <summary>The subclient that protects them (0: all)</summary>
        public SubClientEntity subclient { get; set; }
    }

    /// <summary>The Exchange clients</summary>
    public class GetAdminConsoleExchangeClientsResp
    {
    }

    /// <summary>Creates a pseudo client (a client group for an Exchange DAG)</summary>
    public class CreatePseudoClientRequest : ProcessingInfoBase
    {
        /// <summary>The client to create</summary>
        public ClientEntity clientEntity { get; set; }
    }

    /// <summary>Reply to CreatePseudoClientRequest</summary>
    public class CreatePseudoClientResponse
    {
        /// <summary>The outcome</summary>
        public GenericResponse response { get; set; }
    }

    /// <summary>The outcome of a request</summary>
    public class GenericResponse
    {
        /// <summary>0 on success</summary>
        public int errorCode { get; set; }
        /// <summary>Error message</summary>
        public string errorString { get; set; }
    }

    /// <summary>Asks for the mailboxes of a subclient, with or without a plan</summary>
    public class GetEmailPolicyAssociationReq : ProcessingInfoBase
    {
        /// <summary>The association asked for</summary>
        public EmailAssociation emailAssociation { get; set; }
        /// <summary>Whether emailAssociation was given</summary>
        public bool isemailAssociationSet => emailAssociation != null;
    }

    /// <summary>An email association</summary>
    public class EmailAssociation
    {
        /// <summary>The subclient</summary>
        public SubClientEntity subclientEntity { get; set; }
        /// <summary>Whether subclientEntity was given</summary>
        public bool issubclientEntitySet => subclientEntity != null;
    }

    /// <summary>Reply to GetEmailPolicyAssociationReq</summary>
    public class GetEmailAssociationsResp
    {
    }

    /// <summary>Asks for the clients that an Exchange database can be restored to</summary>
    public class AppGetExchDbRestoreClientsReq : ProcessingInfoBase
    {
        /// <summary>Exchange server version</summary>
        public int exchVersion { get; set; }
        /// <summary>In-place or out-of-place</summary>
        public IdaMsg.ExchDbRestoreOption restoreOption { get; set; }
    }

    /// <summary>Reply to AppGetExchDbRestoreClientsReq</summary>
    public class AppGetExchDbRestoreClientsResp
    {
    }
}
