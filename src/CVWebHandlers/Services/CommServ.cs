using System;
using GALLANIX.WebServer.Handlers.Common;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Stubs;
using XmlManagedMsg;

namespace GALLANIX.WebServer.Services
{
    /// <summary>
    /// The web server's connection to the CommServe
    /// </summary>
    public class CommServ
    {
        private readonly CommServeStandIn commServe;

        /// <summary>
        /// Constructor
        /// </summary>
        public CommServ(CommServeStandIn commServe)
        {
            this.commServe = commServe;
        }

        /// <summary>
        /// Sends a request to the CommServe, on behalf of the user where it names none
        /// </summary>
        public Tuple<string, object> HandleMessageAppManager(ProcessingInfoBase request, string xmlFeatures, bool isAsync, int userId, int localeId, string methodName)
        {
            if (request.processinginstructioninfo == null)
            {
                request.processinginstructioninfo = new CvEntitiesMsg.ProcessingInstructionInfo
                {
                    user = new CvEntitiesMsg.UserEntity { userId = userId },
                    localeId = localeId
                };
            }
            string replyXml = commServe.Send(XMLEncoder.encode(request));
            return Tuple.Create(replyXml, XMLDecoder.ReadXml(replyXml));
        }

        /// <summary>
        /// Sends a request to the CommServe and returns its reply, which is a responseType (else a HandlerException)
        /// </summary>
        public object ProcessMessage(ProcessingInfoBase request, Type responseType, int userId, int localeId, string methodName)
        {
            object reply = HandleMessageAppManager(request, string.Empty, false, userId, localeId, methodName).Item2;
            if (responseType.IsInstanceOfType(reply))
                return reply;
            CVGuiMsg.GenericResp error = reply as CVGuiMsg.GenericResp;
            throw new HandlerException(HandlerError.MBS, error?.errorCode ?? -1, error?.errorMessage ?? "Unexpected reply " + reply.GetType().Name, null, methodName);
        }
    }

    /// <summary>
    /// Where the classes that are created with new reach the serving application's settings and CommServe connection
    /// </summary>
    public static class ServiceContext
    {
        /// <summary>
        /// The request being served, handed in by the start
        /// </summary>
        public static IHttpContextAccessor Accessor { get; set; }

        private static IServiceProvider Services => Accessor.HttpContext.RequestServices;

        /// <summary>
        /// The settings
        /// </summary>
        public static IConfiguration Settings => Services.GetRequiredService<IConfiguration>();

        /// <summary>
        /// The connection to the CommServe
        /// </summary>
        public static CommServ CommServ => Services.GetRequiredService<CommServ>();

        /// <summary>
        /// The full path of a folder setting, which may be relative to the content root
        /// </summary>
        public static string Path(string key)
        {
            return System.IO.Path.Combine(Services.GetRequiredService<IHostEnvironment>().ContentRootPath, Settings[key]);
        }
    }

    /// <summary>
    /// Exchange data kept by the CommServe
    /// </summary>
    public interface IExchangeDbContext
    {
        /// <summary>
        /// Gets the Exchange clients
        /// </summary>
        AppMsg.GetAdminConsoleExchangeClientsResp GetExchangeClients(AppMsg.GetAdminConsoleExchangeClientsReq request);
    }

    /// <summary>
    /// Exchange data, asked of the CommServe
    /// </summary>
    public class ExchangeDbContext : IExchangeDbContext
    {
        private readonly CommServ commServ;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExchangeDbContext(CommServ commServ)
        {
            this.commServ = commServ;
        }

        /// <inheritdoc/>
        public AppMsg.GetAdminConsoleExchangeClientsResp GetExchangeClients(AppMsg.GetAdminConsoleExchangeClientsReq request)
        {
            return (AppMsg.GetAdminConsoleExchangeClientsResp)commServ.ProcessMessage(request, typeof(AppMsg.GetAdminConsoleExchangeClientsResp), 0, 0, nameof(GetExchangeClients));
        }
    }
}
