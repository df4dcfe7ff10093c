// Stand-in for the CommServe, the server that commands the other machines; it is not rebuilt here. It logs
// each request and answers an empty, successful reply of its reply type; it keeps the Outlook commands in memory,
// answers previews and refuses a client with no name.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Reflection;
using System.Threading;
using AppMsg;
using CommonMsg;
using DM2ContentIndexingMsg;
using Microsoft.Extensions.Logging;
using XmlManagedMsg;

namespace Stubs
{
    /// <summary>
    /// Stand-in for the CommServe
    /// </summary>
    public class CommServeStandIn
    {
        private readonly ILogger<CommServeStandIn> logger;
        private readonly ConcurrentDictionary<int, DM2CmdBasicInfo> commands = new ConcurrentDictionary<int, DM2CmdBasicInfo>();
        private int lastCommandId;

        /// <summary>
        /// Constructor
        /// </summary>
        public CommServeStandIn(ILogger<CommServeStandIn> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Answers a request
        /// </summary>
        public virtual string Send(string requestXml)
        {
            logger.LogInformation("CommServe request: {Request}", requestXml);
            return XMLEncoder.encode(Answer(XMLDecoder.ReadXml(requestXml)));
        }

        private object Answer(object request)
        {
            switch (request)
            {
                case DM2CmdInsertReq insert:
                    if (insert.opType == OperationType.NEW)
                        insert.basicInfo.cmdid = Interlocked.Increment(ref lastCommandId);
                    else if (!commands.ContainsKey(insert.basicInfo.cmdid))
                        return NoCommand(insert.basicInfo.cmdid);
                    commands[insert.basicInfo.cmdid] = insert.basicInfo;
                    return new GenericResp();
                case DM2CmdGetReq get:
                    return commands.TryGetValue(get.cmdid, out DM2CmdBasicInfo basicInfo) ? new DM2CmdInfo { basicInfo = basicInfo } : NoCommand(get.cmdid);
                case DM2CmdRunReq run:
                    return commands.ContainsKey(run.cmdid) ? new GenericResp() : NoCommand(run.cmdid);
                case DM2CmdDeleteReq delete:
                    foreach (int cmdid in delete.cmdids)
                    {
                        if (!commands.TryRemove(cmdid, out _))
                            return NoCommand(cmdid);
                    }
                    return new GenericResp();
                case DM2GetPreviewReq preview:
                    return new DM2GetPreviewResp { previews = preview.items.ConvertAll(item => "<html><body><p>Preview of " + WebUtility.HtmlEncode(item) + "</p></body></html>") };
                case CreatePseudoClientRequest create when string.IsNullOrEmpty(create.clientEntity?.clientName):
                    return new CreatePseudoClientResponse { response = new GenericResponse { errorCode = 1, errorString = "A client needs a name" } };
            }
            Type replyType = ReplyType(request.GetType());
            object reply = Activator.CreateInstance(replyType);
            PropertyInfo response = replyType.GetProperty("response");
            response?.SetValue(reply, Activator.CreateInstance(response.PropertyType));
            return reply;
        }

        private static Type ReplyType(Type requestType)
        {
            string name = requestType.FullName.Replace("GetEmailPolicyAssociationReq", "GetEmailAssociationsResp");
            if (name.EndsWith("Request"))
                name = name.Substring(0, name.Length - 7) + "Response";
            else if (name.EndsWith("Req"))
                name = name.Substring(0, name.Length - 3) + "Resp";
            else if (!name.EndsWith("Resp"))
                return typeof(CVGuiMsg.GenericResp);
            return requestType.Assembly.GetType(name) ?? typeof(CVGuiMsg.GenericResp);
        }

        private static CVGuiMsg.GenericResp NoCommand(int cmdid)
        {
            return new CVGuiMsg.GenericResp { errorCode = 2, errorMessage = "There is no command with id " + cmdid };
        }
    }
}
