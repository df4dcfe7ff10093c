using System;
using System.Collections.Generic;
using CommonMsg;
using CvEntitiesMsg;
using DM2ContentIndexingMsg;
using DM2WebLib;
using XmlManagedMsg;

namespace com.pelvevel.biz.commands
{
    /// <summary>
    /// Outlook commands, kept by the CommServe
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Adds or updates a command
        /// </summary>
        public GenericResp UpdateOrAddCommand(DM2CmdInsertReq req, UserEntity user, HandleXMLReqInterface handler, OperationType opType, string baseUrl)
        {
            req.opType = opType;
            req.basicInfo.webServiceURL = CommandClient.WebServiceUrl(baseUrl);
            return Send<GenericResp>(req, user, handler, SetErrList);
        }

        /// <summary>
        /// Deletes commands
        /// </summary>
        public GenericResp DeleteCommands(DM2CmdDeleteReq req, UserEntity user, HandleXMLReqInterface handler)
        {
            return Send<GenericResp>(req, user, handler, SetErrList);
        }

        /// <summary>
        /// Gets a command
        /// </summary>
        public DM2CmdInfo GetCommand(int commandId, UserEntity user, HandleXMLReqInterface handler)
        {
            return Send<DM2CmdInfo>(new DM2CmdGetReq { cmdid = commandId }, user, handler, (info, error) => info.error = error);
        }

        /// <summary>
        /// Runs a command
        /// </summary>
        public GenericResp RunCommand(int commandId, UserEntity user, HandleXMLReqInterface handler, string baseUrl)
        {
            DM2CmdRunReq req = new DM2CmdRunReq { cmdid = commandId, webServiceURL = CommandClient.WebServiceUrl(baseUrl) };
            return Send<GenericResp>(req, user, handler, SetErrList);
        }

        /// <summary>
        /// Gets a command to edit
        /// </summary>
        public DM2CmdEditResponse OnEditCommand(int commandId, UserEntity user, HandleXMLReqInterface handler)
        {
            DM2CmdInfo info = GetCommand(commandId, user, handler);
            return new DM2CmdEditResponse { basicInfo = info.basicInfo, error = info.error };
        }

        private static void SetErrList(GenericResp resp, Error error)
        {
            resp.errList = new List<Error> { error };
        }

        private static T Send<T>(ProcessingInfoBase req, UserEntity user, HandleXMLReqInterface handler, Action<T, Error> setError) where T : new()
        {
            req.processinginstructioninfo = new ProcessingInstructionInfo { user = user };
            CVGuiMsg.GenericResp errorResponse = null;
            string replyXml = handler(req.GetType().Name, XMLEncoder.encode(req), 0, ref errorResponse);
            object reply = errorResponse ?? XMLDecoder.ReadXml(replyXml);
            //XmlSerializer reads an absent list as an empty one: no error is no errList
            if (reply is GenericResp generic && generic.errList.Count == 0)
                generic.errList = null;
            if (reply is T typed)
                return typed;
            CVGuiMsg.GenericResp failure = (CVGuiMsg.GenericResp)reply;
            T resp = new T();
            setError(resp, new Error { errorCode = failure.errorCode, errLogMessage = failure.errorMessage });
            return resp;
        }
    }

    /// <summary>
    /// Registers the proxy through which the CommServe reaches this web service
    /// </summary>
    public class CommandClient
    {
        private static string proxyURL;

        /// <summary>
        /// Keeps an absolute http(s) URL for the process as the web service URL of the commands
        /// </summary>
        public void RegisterProxy(string proxyURL)
        {
            Uri uri = new Uri(proxyURL, UriKind.Absolute);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new ArgumentException("Not an http(s) URL: " + proxyURL);
            CommandClient.proxyURL = uri.ToString();
        }

        internal static string WebServiceUrl(string baseUrl)
        {
            return proxyURL ?? baseUrl;
        }
    }
}
