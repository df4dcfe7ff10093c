using System.Collections.Generic;
using CvEntitiesMsg;
using XmlManagedMsg;

namespace IdaMsg
{
    /// <summary>Moves a client's job results directory</summary>
    public class ExchJobResultDirectoryUpdateReq : ProcessingInfoBase
    {
        /// <summary>The client</summary>
        public ClientEntity clientEntity { get; set; }
        /// <summary>The new directory</summary>
        public string jobResultDirectory { get; set; }
    }

    /// <summary>Discovers the setups of an Exchange DAG</summary>
    public class DAGDiscoverReq : ProcessingInfoBase
    {
        /// <summary>The DAG client</summary>
        public ClientEntity clientEntity { get; set; }
    }

    /// <summary>Reply to DAGDiscoverReq</summary>
    public class DAGDiscoverResp
    {
    }

    /// <summary>Asks for the DAG proxies</summary>
    public class DAGProxyReq : ProcessingInfoBase
    {
    }

    /// <summary>Reply to DAGProxyReq</summary>
    public class DAGProxyResp
    {
    }

    /// <summary>Asks for a DAG pseudo client's properties</summary>
    public class DAGPseudoClientPropsReq : ProcessingInfoBase
    {
        /// <summary>The pseudo client</summary>
        public ClientEntity clientEntity { get; set; }
    }

    /// <summary>Reply to DAGPseudoClientPropsReq</summary>
    public class DAGPseudoClientPropsResp
    {
    }

    /// <summary>Sets a DAG pseudo client's properties</summary>
    public class UpdateDAGPsuedoClientProps : ProcessingInfoBase
    {
        /// <summary>The pseudo client</summary>
        public ClientEntity clientEntity { get; set; }
        /// <summary>Its member servers</summary>
        public List<ClientEntity> memberServers { get; set; }
    }

    /// <summary>A DAG's database to server associations; also sent to ask for them</summary>
    public class DAGDBResp : ProcessingInfoBase
    {
        /// <summary>The DAG client</summary>
        public ClientEntity clientEntity { get; set; }
        /// <summary>Whether to include the databases that no subclient holds</summary>
        public bool bGetUnassociatedDBs { get; set; }
    }

    /// <summary>The source whose recovery points are asked for</summary>
    public class RecoveryPointsObject
    {
        /// <summary>Source client id</summary>
        public int srcClientId { get; set; }
        /// <summary>Source instance id</summary>
        public int srcInstanceId { get; set; }
        /// <summary>Source backup set id</summary>
        public int srcBkpSetId { get; set; }
        /// <summary>Source subclient id</summary>
        public int srcSubclientId { get; set; }
        /// <summary>App type</summary>
        public int appType { get; set; }
    }

    /// <summary>Asks for live browse recovery points</summary>
    public class GetLiveBrowseRecoveryPointsReq : ProcessingInfoBase
    {
        /// <summary>The source</summary>
        public RecoveryPointsObject rpObject { get; set; }
    }

    /// <summary>Reply to GetLiveBrowseRecoveryPointsReq</summary>
    public class GetLiveBrowseRecoveryPointsResp
    {
        /// <summary>The outcome</summary>
        public CVGuiMsg.GenericResp response { get; set; }
    }

    /// <summary>Where an Exchange database is restored</summary>
    public enum ExchDbRestoreOption
    {
        /// <summary>To where it was</summary>
        IN_PLACE,
        /// <summary>Elsewhere</summary>
        OUT_OF_PLACE
    }
}
