using GALLANIX.WebServer.Services;

namespace CVWebService.ExchangeEmail
{
    /// <summary>
    /// Exchange email helpers
    /// </summary>
    public static class ExEmailUtils
    {
        /// <summary>
        /// The mailbox that the web server signs in to Exchange with
        /// </summary>
        public static string FetchAuthenticatedUserEmailAddress()
        {
            return ServiceContext.Settings["Exchange:ServiceMailbox"];
        }
    }
}
