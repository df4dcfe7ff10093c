using System;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using AppDataContract;
using GALLANIX.WebServer.Handlers;
using GALLANIX.WebServer.Handlers.Common;
using GALLANIX.WebServer.Services;
using DM2ContentIndexingDataContract;
using DM2ContentIndexingMsg;
using IdaMsg;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using AppMsg;
using CVMailService;
using CVWebService.ExchangeEmail;

namespace GALLANIX.WebServer.Controllers
{
    /// <summary>
    /// MailProtect applications controller
    /// </summary>
    public class ExchangeController : CVControllerBase
    {
        /// <summary>
        /// Created once per controller instance in the constructor and shared by every action on
        /// this controller.
        /// </summary>
        GALLANIX.WebServer.Handlers.CVWebHandlerExchange exchangeHandler { get; }
        private int LoggedInUserId;
        private int CurrentLocaleId;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="provider">Service Provider</param>
        public ExchangeController(IServiceProvider provider) : base(provider)
        {
            //identify the user & locale id at class level
            int userId = 0;
            // GetLoggedInUserInfo fills all three refs, but only userId is kept. If the call
            // leaves it unassigned, 0 is what gets passed on to ProcessMessage.
            Guid authKey = Guid.Empty;
            string username = null;
            WebSessionInfo.GetLoggedInUserInfo(ref authKey, ref userId, ref username);
            LoggedInUserId = userId;
            // The locale comes from the same session object, so user id and locale are fixed when
            // the controller is built, not per action.
            CurrentLocaleId = this.WebSessionInfo.LocaleId;
            exchangeHandler = new GALLANIX.WebServer.Handlers.CVWebHandlerExchange();
        }

        /// <summary>
        /// Move Job Results directory
        /// </summary>
        /// <param name="request">ExchJobResultDirectoryUpdateReq instance</param>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpPost("Exchange/MoveJobResultsDirectory")]
        public IActionResult MoveJobResultsDirectory([FromBody] ExchJobResultDirectoryUpdateReq request)
        {
            //Pass task of 'talking to the comserve' to the generic implementation
            //It does require strong typing of input and output directives for it to work, which we have given right here
            object respObj = base.ProcessMessage(request, typeof(CVGuiMsg.GenericResp), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name);
            // The response body is returned with 200 as ProcessMessage produced it. An error code
            // inside it is not turned into an exception here, unlike the DAG create, update and
            // recovery-point actions.
            return Ok(respObj);
        }

        /// <summary>
        /// Check if email web app is installed
        /// </summary>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpGet("isEmailWebappEnabled")]
        public IActionResult isEmailWebappEnabled()
        {
            // The handler result is passed straight through with 200.
            return this.Ok(exchangeHandler.isEmailWebappEnabled());
        }

        /// <summary>
        /// Send email using EWS mail protect
        /// </summary>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpPost("ewsSendEmail")]
        public IActionResult EwsSendEmail([FromBody] EmailAppPreview sendEmailObj)
        {
            // Starts as success (code 0, empty message), so the caller sees 0 unless sending
            // throws.
            var resp = new AppDataContract.GenericResp();
            resp.errorCode = 0;
            resp.errorMessage = "";
            try
            {
                // Only the send call is timed. The elapsed time is logged only when the send
                // completes; a throw skips the log line.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                exchangeHandler.PopulateParamsAndSendEmail(sendEmailObj);
                sw.Stop();
                Logger.Write(Severity.Error, "Time taken to send email using EWS [" + Util.ComputeElapsedTime(sw) + "]", MethodBase.GetCurrentMethod().Name);

            }
            catch(Exception ex)
            {
                // Any exception becomes errorCode -1 carrying the exception text. The HTTP status
                // stays 200, so callers must check errorCode.
                resp.errorCode = -1;
                resp.errorMessage = ex.Message;
            }
            return this.Ok(resp);
        }

        /// <summary>
        /// Finds the user using EWS given the email address
        /// </summary>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpGet("ewsFindUser")]
        public IActionResult EwsFindUser()
        {
            // The query value goes through UrlDecode, so a '+' turns into a space and %xx
            // sequences are decoded. For example, "a+b@host" arrives as "a b@host".
            string emailAddress = HttpUtility.UrlDecode(GetConvertParameter<string>("userHint", MethodBase.GetCurrentMethod().Name));
            MailService objMServ = new MailService();
            // The name is resolved against the authenticated user's email address, not against the
            // id captured in the constructor.
            EmailAppRecipientsList obj = objMServ.ResolveName(emailAddress, ExEmailUtils.FetchAuthenticatedUserEmailAddress(), true);


            return this.Ok(obj);
        }

        /// <summary>
        /// Gets content indexing preview for email and attachments and saves it to a location.
        /// </summary>
        [HttpPost("GetPreview")]
        public IActionResult GetPreview([FromBody]CVSearchFilter req)
        {
            return Ok(exchangeHandler.GetPreview(req));
        }

        /// <summary>
        /// Serves the content indexing preview for email and its attachments.
        /// </summary>
        [HttpGet("fetchPreview")]
        public IActionResult fetchPreview()
        {
            // Both parameters fall back to an empty string, never null, when absent from the
            // query.
            string si = GetConvertParameter<string>("si", String.Empty, MethodBase.GetCurrentMethod().Name);
            string preview = GetConvertParameter<string>("preview", String.Empty, MethodBase.GetCurrentMethod().Name);
            return Ok(exchangeHandler.fetchPreview(si, preview));
        }

        /// <summary>
        /// Get exchange client properties
        /// </summary>
        /// <param name="subclientId">subclient Id</param>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpGet("Exchange/Client/{subclientId}")]
        public IActionResult GetExchangeClientProps(int subclientId)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            // opType is optional; a missing value becomes the enum's default member.
            AppMsg.ExchangeClientOperation exchClientOpType = GetConvertParameter<AppMsg.ExchangeClientOperation>("opType", default(AppMsg.ExchangeClientOperation), methodName);
            CVGuiMsg.GetExchClientPropsResp exchClientResp = exchangeHandler.GetExchangeClientProps(subclientId, exchClientOpType);
            return Ok(exchClientResp);
        }

        /// <summary>
        /// Gets mailboxes for which a plan is associated or not
        /// </summary>
        /// <param name="request">A request params object</param>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpPost("Exchange/Mailboxes")]
        public IActionResult ExchangeMailboxes([FromBody] GetEmailPolicyAssociationReq request)
        {
            // The checks run in this order so that emailAssociation and then subclientEntity are
            // only dereferenced after their "Set" flags are confirmed. A subclientId of 0 or less
            // is rejected before any commserve call.
            string methodName = MethodBase.GetCurrentMethod().Name;
            if (!request.isemailAssociationSet)
                throw new ParameterException("Request has no email association information", methodName);

            if (!request.emailAssociation.issubclientEntitySet || request.emailAssociation.subclientEntity.subclientId <= 0)
                throw new ParameterException("Request has an invalid subclient information", methodName);

            // The reply is materialised as GetEmailAssociationsResp and returned with 200 without
            // inspecting its error fields.
            object respObj = base.ProcessMessage(request, typeof(GetEmailAssociationsResp), LoggedInUserId, CurrentLocaleId, methodName);
            return Ok(respObj);
        }

    }

    /// <summary>
    /// Database related controller for Exchange
    /// </summary>
    public class ExchangeDatabaseController : CVControllerBase
    {
        private int LoggedInUserId;
        private string LoggedInUsername;
        private int CurrentLocaleId;
        /// <summary>
        /// The ExchangeDbContext service
        /// </summary>
        protected IExchangeDbContext ExchangeDbContext { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="provider">Provider instance</param>
        public ExchangeDatabaseController(IServiceProvider provider) : base(provider)
        {
            // GetService returns null when IExchangeDbContext is not registered. Only
            // GetExchangeClients uses this context.
            ExchangeDbContext = provider.GetService<IExchangeDbContext>();
            //identify the user & locale id at class level
            int userId = 0;
            string username = null;
            Guid authKey = Guid.Empty;
            // Same session lookup as the other controllers, except the username is also kept.
            WebSessionInfo.GetLoggedInUserInfo(ref authKey, ref userId, ref username);
            LoggedInUserId = userId;
            LoggedInUsername = username;
            CurrentLocaleId = this.WebSessionInfo.LocaleId;
        }

        /// <summary>
        /// Prepares and sends a 'DAGDiscoverReq' request to commserver and returns an MBS response
        /// of type DAGDiscoverResp serialized into an object.
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpPost("Exchange/DAG/Discover")]
        public IActionResult DiscoverDAGSetups([FromBody] DAGDiscoverReq request)
        {
            object respObj = base.ProcessMessage(request, typeof(DAGDiscoverResp), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name);
            return Ok(respObj);
        }

        /// <summary>
        /// Prepares and sends a 'DAGProxyReq' request to commserver and returns an MBS response
        /// of type DAGProxyResp serialized into an object.
        /// </summary>
        /// <returns>task of IActionResult</returns>
        [HttpGet("Exchange/DAG/Proxy")]
        public IActionResult GetDAGProxyList()
        {
            //instantiate and prepare request
            DAGProxyReq request = new DAGProxyReq();
            //Pass task of 'talking to the comserve' to the generic implementation.
            //It does require strong typing of input and output directives for it to work,
            //which we have given right here and do not complain of a run-time type mismatch.
            object respObj = base.ProcessMessage(request, typeof(DAGProxyResp), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name);
            return Ok(respObj);
        }

        /// <summary>
        /// Get DAG pseudo client properties
        /// </summary>
        /// <param name="clientId">Client Id</param>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpGet("Exchange/DAG/{clientId}/PseudoClientInfo")]
        public IActionResult GetDAGPseudoClient(string clientId)
        {
            // The route segment arrives as a string and is converted to int here; this overload
            // takes no fallback value.
            int clientIdParam = GetConvertParameter<int>("clientId", clientId);
            //prepare the client entity
            CvEntitiesMsg.ClientEntity client = new CvEntitiesMsg.ClientEntity() { clientId = clientIdParam };

            //instantiate and prepare request
            DAGPseudoClientPropsReq request = new DAGPseudoClientPropsReq() { clientEntity = client };
            object respObj = base.ProcessMessage(request, typeof(DAGPseudoClientPropsResp), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name);
            return Ok(respObj);
        }

        /// <summary>
        /// Creates client group for Exchange DAG
        /// </summary>
        /// <param name="request">request obj</param>
        /// <returns>Instance of IActionResult, containing client group creation response</returns>
        [HttpPost("Exchange/DAG/Client")]
        public IActionResult CreateDAGClient([FromBody] CreatePseudoClientRequest request)
        {
            // Relies on ProcessMessage returning a CreatePseudoClientResponse whose response
            // member is set. The as-cast yields null for any other type.
            CreatePseudoClientResponse resp = base.ProcessMessage(request, typeof(CreatePseudoClientResponse), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name) as CreatePseudoClientResponse;

            // A nonzero server code is logged and rethrown as an MBS HandlerException carrying
            // that same code. An empty server message is replaced by fixed text, so the exception
            // always has a message.
            if (resp.response.errorCode != 0)
            {
                string errStr = "";
                if (String.IsNullOrEmpty(resp.response.errorString))
                {
                    errStr = "Create client group request processing failed";
                }
                else
                {
                    errStr = resp.response.errorString;
                }
                Logger.Write(Severity.Error, errStr, MethodBase.GetCurrentMethod().Name);
                throw new HandlerException(HandlerError.MBS, resp.response.errorCode, errStr, null, MethodBase.GetCurrentMethod().Name);
            }

            return Ok(resp);
        }

        /// <summary>
        /// Set DAG Pseudo client props
        /// </summary>
        /// <param name="request">Request containing the object parameters</param>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpPost("Exchange/DAG/PseudoClientProps")]
        public IActionResult SetDAGPseudoProps([FromBody] UpdateDAGPsuedoClientProps request)
        {
            // Same rule as client group creation, but the fields read are errorCode and
            // errorMessage on a CVGuiMsg.GenericResp.
            CVGuiMsg.GenericResp resp = base.ProcessMessage(request, typeof(CVGuiMsg.GenericResp), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name) as CVGuiMsg.GenericResp;
            if (resp.errorCode != 0)
            {
                string errStr = "";
                if (String.IsNullOrEmpty(resp.errorMessage))
                {
                    errStr = "Update client properties processing failed";
                }
                else
                {
                    errStr = resp.errorMessage;
                }

                Logger.Write(Severity.Error, errStr, MethodBase.GetCurrentMethod().Name);
                throw new HandlerException(HandlerError.MBS, resp.errorCode, errStr, null, MethodBase.GetCurrentMethod().Name);
            }

            return Ok(resp);
        }


        /// <summary>
        /// Gets DAG DB server associations
        /// </summary>
        /// <param name="clientId">Source client Id</param>
        /// <param name="fetchNonAssociatedToAnySC">If true, includes the DBs which are unassociated with any SC</param>
        /// <returns>task of IActionResult</returns>
        [HttpGet("Exchange/DAG/{clientId}/DBServerAssociations")]
        public IActionResult GetDAGDBServerAssociations(string clientId, [FromQuery]string fetchNonAssociatedToAnySC = "false")
        {
            // Both the query default ("false") and the conversion fallback (false) mean
            // unassociated databases are excluded unless the flag is sent.
            bool bFetchNonAssociatedToAnySC = GetConvertParameter<bool>("fetchNonAssociatedToAnySC", fetchNonAssociatedToAnySC, false, MethodBase.GetCurrentMethod().Name);
            int clientIdParam = GetConvertParameter<int>("clientId", clientId);
            //prepare the client entity
            CvEntitiesMsg.ClientEntity client = new CvEntitiesMsg.ClientEntity() { clientId = clientIdParam };

            //instantiate and prepare request
            DAGDBResp request = new DAGDBResp() { clientEntity = client, bGetUnassociatedDBs = bFetchNonAssociatedToAnySC };
            object respObj = base.ProcessMessage(request, typeof(DAGDBResp), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name);
            return Ok(respObj);
        }

        /// <summary>
        /// Prepares and sends a 'GetLiveBrowseRecoveryPointsReq' request to commserver and returns an MBS response
        /// of type GetLiveBrowseRecoveryPointsResp serialized into an object.
        /// </summary>
        /// <param name="clientId">Client Id</param>
        /// <param name="instanceId">Source Instance Id</param>
        /// <param name="backupSetId">Source Backup Set Id</param>
        /// <param name="subclientId">Source SubClient Id</param>
        /// <param name="appId">App Id</param>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpGet("Exchange/DAG/{clientId}/RecoveryPoints")]
        public IActionResult GetRecoveryPoints(string clientId, [FromQuery]string instanceId, [FromQuery]string backupSetId, [FromQuery]string subclientId, [FromQuery]string appId)
        {
            int clientIdParam = GetConvertParameter<int>("clientId", clientId);
            // Instance, backup set and subclient fall back to 0 when omitted. clientId and appId
            // use the overload with no fallback.
            int instanceIdParam = GetConvertParameter<int>("instanceId", instanceId, 0, MethodBase.GetCurrentMethod().Name);
            int backupSetIdParam = GetConvertParameter<int>("backupSetId", backupSetId, 0, MethodBase.GetCurrentMethod().Name);
            int subclientIdParam = GetConvertParameter<int>("subclientId", subclientId, 0, MethodBase.GetCurrentMethod().Name);
            int appIdParam = GetConvertParameter<int>("appId", appId);

            //prepare the 'RecoveryPointsObject' object
            RecoveryPointsObject rpObject = new RecoveryPointsObject();
            rpObject.srcClientId = clientIdParam;
            rpObject.srcInstanceId = instanceIdParam;
            rpObject.srcBkpSetId = backupSetIdParam;
            rpObject.srcSubclientId = subclientIdParam;
            rpObject.appType = appIdParam;
            //instantiate and prepare request
            GetLiveBrowseRecoveryPointsReq request = new GetLiveBrowseRecoveryPointsReq() { rpObject = rpObject };
            GetLiveBrowseRecoveryPointsResp response = base.ProcessMessage(request, typeof(GetLiveBrowseRecoveryPointsResp), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name) as GetLiveBrowseRecoveryPointsResp;

            // A null response.response is treated as success and returned as-is. Only a present,
            // nonzero errorCode raises a HandlerException.
            if(response.response != null && response.response.errorCode != 0)
            {
                string errStr = "";

                if (String.IsNullOrEmpty(response.response.errorMessage))
                {
                    errStr = "Get DAG Recovery Points failed";
                }
                else
                {
                    errStr = response.response.errorMessage;
                }

                Logger.Write(Severity.Error, errStr, MethodBase.GetCurrentMethod().Name);
                throw new HandlerException(HandlerError.MBS, response.response.errorCode, errStr, null, MethodBase.GetCurrentMethod().Name);
            }

            return Ok(response);
        }

        /// <summary>
        /// Get restore clients for Exchange DAG
        /// </summary>
        /// <param name="exchVersion">Exchange server version</param>
        /// <param name="restoreOption">Restore option (in-place or out-of-place)</param>
        /// <returns>Async task instance of IActionResult</returns>
        [HttpGet("Exchange/DAG/RestoreClients")]
        public IActionResult GetDAGRestoreClients([FromQuery] string exchVersion, [FromQuery] string restoreOption)
        {
            // Both query values are converted without a fallback; restoreOption must parse as an
            // ExchDbRestoreOption member.
            int exchVersionParam = GetConvertParameter<int>("exchVersion", exchVersion);
            ExchDbRestoreOption restoreOptParam = GetConvertParameter<ExchDbRestoreOption>("restoreOption", restoreOption);
            AppGetExchDbRestoreClientsReq request = new AppGetExchDbRestoreClientsReq()
            {
                exchVersion = exchVersionParam,
                restoreOption = restoreOptParam
            };
            object respObj = base.ProcessMessage(request, typeof(AppGetExchDbRestoreClientsResp), LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name);
            return Ok(respObj);
        }

        /// <summary>
        /// Gets exchange client groups
        /// </summary>
        /// <param name="subClientId">Subclient Id (optional)</param>
        /// <returns>Async task instance of IActionResult</returns>
        /// <remarks>If subclient parameter is specified in query, it fetches client groups only if those are configured
        /// for protection for the specified subclient</remarks>
        [HttpGet("Exchange/Clients")]
        public IActionResult GetExchangeClients([FromQuery]string subClientId)
        {
            //Prepare an appropriate request
            AppMsg.GetAdminConsoleExchangeClientsReq request = new AppMsg.GetAdminConsoleExchangeClientsReq
            {
                //set request originator info
                processinginstructioninfo = new CvEntitiesMsg.ProcessingInstructionInfo
                {
                    user = new CvEntitiesMsg.UserEntity { userId = LoggedInUserId }
                }
            };

            //Process query parameter
            int subClientIdvalue = GetConvertParameter<int>("subClientId", subClientId, 0, MethodBase.GetCurrentMethod().Name);
            //sub client entity
            request.subclient = new CvEntitiesMsg.SubClientEntity
            {
                subclientId = subClientIdvalue
            };

            //make the concerned call
            var resp = ExchangeDbContext.GetExchangeClients(request);

            //return grid results
            return Ok(resp);

        }
    }


}
