using AppMsg;

namespace GALLANIX.WebServer.Services
{
    /// <summary>
    /// Exchange data kept by the CommServe
    /// </summary>
    public interface IExchangeDbContext
    {
        /// <summary>
        /// Gets the Exchange clients
        /// </summary>
        GetAdminConsoleExchangeClientsResp GetExchangeClients(GetAdminConsoleExchangeClientsReq request);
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
        /// <param name="commServ">The connection to the CommServe</param>
        public ExchangeDbContext(CommServ commServ)
        {
            this.commServ = commServ;
        }

        /// <inheritdoc/>
        public GetAdminConsoleExchangeClientsResp GetExchangeClients(GetAdminConsoleExchangeClientsReq request)
        {
            return (GetAdminConsoleExchangeClientsResp)commServ.ProcessMessage(request, typeof(GetAdminConsoleExchangeClientsResp), 0, 0, nameof(GetExchangeClients));
        }
    }
}
