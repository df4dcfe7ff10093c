using System;
using System.Diagnostics;
using AppDataContract;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace GALLANIX.WebServer.Handlers.Common
{
    /// <summary>
    /// Where a handler's error comes from
    /// </summary>
    public enum HandlerError
    {
        /// <summary>The CommServe's reply</summary>
        MBS
    }

    /// <summary>
    /// A request that failed; answered with 500
    /// </summary>
    public class HandlerException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HandlerException(HandlerError error, int errorCode, string message, Exception inner, string methodName) : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        /// <summary>Error code</summary>
        public int ErrorCode { get; }
    }

    /// <summary>
    /// A missing or wrong parameter; answered with 400
    /// </summary>
    public class ParameterException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ParameterException(string message, string methodName) : base(message)
        {
        }
    }

    /// <summary>
    /// Answers a ParameterException with 400 and a HandlerException with 500, with { errorCode, errorMessage }
    /// </summary>
    public class HandlerExceptionFilter : IExceptionFilter
    {
        /// <inheritdoc/>
        public void OnException(ExceptionContext context)
        {
            HandlerException handlerException = context.Exception as HandlerException;
            if (handlerException == null && !(context.Exception is ParameterException))
                return;
            GenericResp resp = new GenericResp { errorCode = handlerException?.ErrorCode ?? -1, errorMessage = context.Exception.Message };
            context.Result = new ObjectResult(resp) { StatusCode = handlerException == null ? 400 : 500 };
        }
    }

    /// <summary>
    /// Helpers
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The time that a stopwatch measured, for the log
        /// </summary>
        public static string ComputeElapsedTime(Stopwatch sw)
        {
            return sw.Elapsed.TotalMilliseconds.ToString("0.###") + " ms";
        }
    }
}
