using System;
using Microsoft.Extensions.Logging;

namespace GALLANIX.WebServer.Services
{
    /// <summary>
    /// Severity of a log line
    /// </summary>
    public enum Severity
    {
        /// <summary>An error</summary>
        Error = (int)LogLevel.Error
    }

    /// <summary>
    /// Writes the web server's log through the framework's logging
    /// </summary>
    public class Logger
    {
        private readonly ILogger logger;

        /// <summary>
        /// Constructor
        /// </summary>
        public Logger(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Writes a message
        /// </summary>
        public void Write(Severity severity, string message, string methodName)
        {
            logger.Log((LogLevel)severity, "{Method}: {Message}", methodName, message);
        }

        /// <summary>
        /// Writes an exception
        /// </summary>
        public void Write(Severity severity, Exception ex, string methodName)
        {
            logger.Log((LogLevel)severity, ex, "{Method}: {Message}", methodName, ex.Message);
        }
    }
}
