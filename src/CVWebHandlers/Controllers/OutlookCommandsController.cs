/*
 * Serves HTTP endpoints that add, update, delete, fetch, load for editing and run commands, and
 * that register a proxy URL, each handing the work to a new Commands or CommandClient instance.
 * The constructor reads the logged-in user id and locale once, and HandleXMLRequest uses both when
 * forwarding messages. HandleXMLRequest is wrapped in a HandleXMLReqInterface delegate and passed
 * to Commands, so Commands can send XML requests back through this controller's CommServ
 * reference. The command actions catch exceptions from Commands, log them and fold the message
 * into the response body, still returning HTTP 200.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DM2ContentIndexingMsg;
using DM2WebLib;
using com.pelvevel.biz.commands;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using XmlManagedMsg;
using CVGuiMsg;
using DM2ContentIndexingDataContract;
using CommonMsg;
using CvEntitiesMsg;

namespace GALLANIX.WebServer.Controllers
{
    /// <summary>
    /// Outlook commands Controller
    /// </summary>
    public class OutlookCommandsController : CVControllerBase
    {
        /// <summary>
        /// Filled once in the constructor and read by HandleXMLRequest for every message this
        /// instance forwards.
        /// </summary>
        private int LoggedInUserId;
        private int CurrentLocaleId;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="provider"></param>
        public OutlookCommandsController(IServiceProvider provider) : base(provider)
        {
            //identify the user & locale id at class level
            int userId = 0;
            // GetLoggedInUserInfo fills these ref locals, but only userId is kept; authKey and
            // username are discarded.
            Guid authKey = Guid.Empty;
            string username = null;
            WebSessionInfo.GetLoggedInUserInfo(ref authKey, ref userId, ref username);
            this.LoggedInUserId = userId;
            this.CurrentLocaleId = this.WebSessionInfo.LocaleId;
        }

        /// <summary>
        /// Action Method to Add Commands
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost("AddCommands")]
        public IActionResult AddCommands([FromBody] DM2ContentIndexingMsg.DM2CmdInsertReq req)
        {
            // Created before the try so the catch block has an object to add errors to if Commands
            // throws.
            DM2ContentIndexingMsg.GenericResp resp = new DM2ContentIndexingMsg.GenericResp();
            try
            {
                CvEntitiesMsg.UserEntity user = null;
                this.WebSessionInfo.GetLoggedInUserInfo(ref user);
                HandleXMLReqInterface xmlReqIntface = new HandleXMLReqInterface(HandleXMLRequest);
                // A cmdid of 0 means the command has no id yet, so it maps to NEW; any other id,
                // for example 42, maps to UPDATE of that command.
                CommonMsg.OperationType opType = req.basicInfo.cmdid == 0 ? CommonMsg.OperationType.NEW : CommonMsg.OperationType.UPDATE;
                // The delegate routes Commands' XML messages through HandleXMLRequest, and the
                // base URL comes from the current HTTP context; the response Commands returns
                // replaces the empty one.
                resp = new Commands().UpdateOrAddCommand(req, user, xmlReqIntface, opType, base.GetBaseUrl(base.HttpContext));

            }
            catch (Exception ex)
            {
                this.Logger.Write(GALLANIX.WebServer.Services.Severity.Error, ex, MethodBase.GetCurrentMethod().Name);
                // When Commands threw, resp is still the freshly built object, so errList may be
                // null and is created before the error is appended.
                if (resp.errList == null)
                {
                    resp.errList = new List<DM2ContentIndexingMsg.Error>();
                }
                // Failures go into the body under the fixed error code 1003 with the exception
                // message, and the action still answers with HTTP 200.
                resp.errList.Add(new DM2ContentIndexingMsg.Error() { errLogMessage = ex.Message, errorCode = 1003 });
            }

            return Ok(resp);

        }

        /// <summary>
        /// Action Method to delete an existing command
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost("DeleteCommands")]
        public IActionResult DeleteCommands([FromBody] DM2ContentIndexingMsg.DM2CmdDeleteReq req)
        {
            DM2ContentIndexingMsg.GenericResp resp = new DM2ContentIndexingMsg.GenericResp();
            try
            {
                CvEntitiesMsg.UserEntity user = null;
                this.WebSessionInfo.GetLoggedInUserInfo(ref user);
                HandleXMLReqInterface xmlReqIntface = new HandleXMLReqInterface(HandleXMLRequest);
                // Uses the same delegate as AddCommands, so Commands' messages go out under the
                // user and locale captured at construction.
                resp = new Commands().DeleteCommands(req, user, xmlReqIntface);

            }
            catch (Exception ex)
            {
                this.Logger.Write(GALLANIX.WebServer.Services.Severity.Error, ex, MethodBase.GetCurrentMethod().Name);
                if (resp.errList == null)
                {
                    resp.errList = new List<DM2ContentIndexingMsg.Error>();
                }
                resp.errList.Add(new DM2ContentIndexingMsg.Error() { errLogMessage = ex.Message, errorCode = 1003 });
            }

            return Ok(resp);

        }


        /// <summary>
        /// Get Command details 
        /// </summary>
        /// <returns>DM2CmdInfo</returns>
        [HttpGet("GetCommand")]
        public IActionResult GetCommand()
        {

            // Read outside the try, so a missing or unconvertible commandId is not turned into a
            // 1003 error by the catch below.
            int commandId = this.GetConvertParameter<int>("commandId", MethodBase.GetCurrentMethod().Name);
            DM2ContentIndexingMsg.DM2CmdInfo resp = new DM2ContentIndexingMsg.DM2CmdInfo();
            try
            {
                CvEntitiesMsg.UserEntity user = null;
                this.WebSessionInfo.GetLoggedInUserInfo(ref user);
                HandleXMLReqInterface xmlReqIntface = new HandleXMLReqInterface(HandleXMLRequest);
                resp = new Commands().GetCommand(commandId, user, xmlReqIntface);
            }
            catch (Exception ex)
            {
                Logger.Write(Services.Severity.Error, ex, MethodBase.GetCurrentMethod().Name);
                // DM2CmdInfo holds a single error field rather than a list, so the failure is set
                // there directly.
                resp.error = new DM2ContentIndexingMsg.Error()
                {
                    errorCode = 1003,
                    errLogMessage = ex.Message
                };
            }

            return Ok(resp);
        }


        [HttpGet("RunCommand")]
        public IActionResult RunCommand()
        {
            int commandId = this.GetConvertParameter<int>("commandId", MethodBase.GetCurrentMethod().Name);
            DM2ContentIndexingMsg.GenericResp resp = new DM2ContentIndexingMsg.GenericResp();
            try
            {
                Logger.Write(Services.Severity.Error, string.Format("Running command {0}", commandId), MethodBase.GetCurrentMethod().Name);
                CvEntitiesMsg.UserEntity user = null;
                this.WebSessionInfo.GetLoggedInUserInfo(ref user);
                HandleXMLReqInterface xmlReqIntface = new HandleXMLReqInterface(HandleXMLRequest);
                // Running also needs the base URL, which is passed on in the same way as in
                // AddCommands.
                resp = new Commands().RunCommand(commandId, user, xmlReqIntface, base.GetBaseUrl(base.HttpContext));
            }
            catch (Exception ex)
            {
                Logger.Write(Services.Severity.Error, ex, "RunCommand");
                // Same error handling as AddCommands: create errList if null, then append a 1003
                // entry carrying the exception message.
                if (resp.errList == null)
                {
                    resp.errList = new List<DM2ContentIndexingMsg.Error>();
                }
                DM2ContentIndexingMsg.Error err = new DM2ContentIndexingMsg.Error();
                err.errLogMessage = ex.Message;
                err.errorCode = 1003;
                resp.errList.Add(err);
            }

            return Ok(resp);

        }

        [HttpGet("OnEditCommand")]
        public IActionResult EditCommand()
        {
            int commandId = this.GetConvertParameter<int>("commandId", MethodBase.GetCurrentMethod().Name);
            DM2ContentIndexingMsg.DM2CmdEditResponse resp = new DM2ContentIndexingMsg.DM2CmdEditResponse();
            try
            {
                Logger.Write(Services.Severity.Error, string.Format("Editing command {0}", commandId), MethodBase.GetCurrentMethod().Name);
                CvEntitiesMsg.UserEntity user = null;
                this.WebSessionInfo.GetLoggedInUserInfo(ref user);
                HandleXMLReqInterface xmlReqIntface = new HandleXMLReqInterface(HandleXMLRequest);
                // The response is a DM2CmdEditResponse, and like GetCommand it reports failure
                // through its single error field.
                resp = new Commands().OnEditCommand(commandId, user, xmlReqIntface);
            }
            catch (Exception ex)
            {
                Logger.Write(Services.Severity.Error, ex, MethodBase.GetCurrentMethod().Name);
                resp.error = new DM2ContentIndexingMsg.Error()
                {
                    errLogMessage = ex.Message,
                    errorCode = 1003
                };
            }
            return Ok(resp);

        }

        [HttpPost("UpdateCommand")]
        public IActionResult UpdateCommand([FromBody] DM2ContentIndexingMsg.DM2CmdInsertReq req)
        {
            DM2ContentIndexingMsg.GenericResp resp = new DM2ContentIndexingMsg.GenericResp();
            try
            {
                CvEntitiesMsg.UserEntity user = null;
                this.WebSessionInfo.GetLoggedInUserInfo(ref user);
                // Same NEW-or-UPDATE choice as AddCommands, and the call below matches
                // AddCommands, so both routes behave alike.
                CommonMsg.OperationType opType = req.basicInfo.cmdid == 0 ? CommonMsg.OperationType.NEW : CommonMsg.OperationType.UPDATE;
                HandleXMLReqInterface xmlReqIntface = new HandleXMLReqInterface(HandleXMLRequest);
                resp = new Commands().UpdateOrAddCommand(req, user, xmlReqIntface, opType, base.GetBaseUrl(base.HttpContext));

            }
            catch (Exception ex)
            {
                this.Logger.Write(Services.Severity.Error, ex, MethodBase.GetCurrentMethod().Name);
                if (resp.errList == null)
                {
                    resp.errList = new List<DM2ContentIndexingMsg.Error>();
                }

                resp.errList.Add(new DM2ContentIndexingMsg.Error() { errLogMessage = ex.Message, errorCode = 1003 });
            }

            return Ok(resp);
        }

        [HttpGet("RegisterProxy")]
        public IActionResult RegisterProxy([FromQuery] string proxyURL)
        {
            // Stays empty on success; the caller gets a non-empty string only when registration
            // threw.
            string output = string.Empty;
            try
            {
                CommandClient cc = new CommandClient();
                // The proxy URL from the query string is passed to CommandClient unchanged.
                cc.RegisterProxy(proxyURL);
            }
            catch (Exception ex)
            {
                Logger.Write(Services.Severity.Error, ex, MethodBase.GetCurrentMethod().Name);
                output = "Failed to register proxy URL";
            }

            return Ok(output);
        }

        /// <summary>
        /// Callback handed to Commands: it returns the response as XML, or an empty string on
        /// failure, with errorResponse set to code -1 and the exception message. On success
        /// errorResponse keeps whatever value the caller passed in.
        /// </summary>
        private string HandleXMLRequest(string function, string reqXml, uint messageType, ref CVGuiMsg.GenericResp errorResponse, string xmlFeatures = "")
        {
            string cXml = string.Empty; int errorCode = 0; string errorMessage = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(reqXml))
                {

                    Logger.Write(Services.Severity.Error, "Invalid Request", MethodBase.GetCurrentMethod().Name);
                    errorResponse = new CVGuiMsg.GenericResp();
                    errorResponse.errorCode = -1;
                    errorResponse.errorMessage = "Invalid Request";
                }
                // Turns the XML text back into a message object; the cast to ProcessingInfoBase
                // uses as, so any other decoded type becomes null.
                var requestObj = XMLDecoder.ReadXml(reqXml) as ProcessingInfoBase;
                // Sends the decoded request under the user and locale captured by the constructor;
                // Item2 of the returned pair is the response object that is encoded back to XML.
                var respObj = base.CommServRef.HandleMessageAppManager(requestObj, xmlFeatures, false, LoggedInUserId, CurrentLocaleId, MethodBase.GetCurrentMethod().Name);
                cXml = XMLEncoder.encode(respObj.Item2);
            }
            catch (Exception ex)
            {
                Logger.Write(Services.Severity.Error, ex, MethodBase.GetCurrentMethod().Name);
                // The failure is recorded in locals here and copied into errorResponse in the
                // second step below.
                errorCode = -1; errorMessage = ex.Message;
            }

            try
            {
                // errorCode is non-zero only when the first try threw, so errorResponse is
                // replaced only in that case.
                if (errorCode != 0)
                {
                    errorResponse = new CVGuiMsg.GenericResp();
                    errorResponse.errorCode = errorCode;
                    errorResponse.errorMessage = errorMessage;
                }
            }
            catch (Exception ex)
            {

                Logger.Write(Services.Severity.Error, ex, MethodBase.GetCurrentMethod().Name);
            }
            // Empty when decoding, sending or encoding threw, because cXml is assigned only after
            // all three succeed.
            return cXml;
        }
    }
}
