using System;
using System.Globalization;
using GALLANIX.WebServer.Handlers.Common;
using GALLANIX.WebServer.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using XmlManagedMsg;

namespace GALLANIX.WebServer.Controllers
{
    /// <summary>
    /// Base of the web server's controllers
    /// </summary>
    public class CVControllerBase : ControllerBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CVControllerBase(IServiceProvider provider)
        {
            // Controllers are made per request, so this is that request's context.
            WebSessionInfo = new WebSessionInfo(provider.GetRequiredService<IHttpContextAccessor>().HttpContext);
            // GetType() is the derived controller, so its name is the log category.
            Logger = new Logger(provider.GetRequiredService<ILoggerFactory>().CreateLogger(GetType()));
            CommServRef = provider.GetRequiredService<CommServ>();
        }

        /// <summary>
        /// The signed-in user of the request
        /// </summary>
        public WebSessionInfo WebSessionInfo { get; }

        /// <summary>
        /// The log
        /// </summary>
        public Logger Logger { get; }

        /// <summary>
        /// The connection to the CommServe
        /// </summary>
        public CommServ CommServRef { get; }

        /// <summary>
        /// Sends a request to the CommServe and returns its reply, which is a responseType (else a HandlerException)
        /// </summary>
        public object ProcessMessage(ProcessingInfoBase request, Type responseType, int userId, int localeId, string methodName)
        {
            return CommServRef.ProcessMessage(request, responseType, userId, localeId, methodName);
        }

        /// <summary>
        /// A required parameter, from the route or the query; missing or not a T: ParameterException
        /// </summary>
        public T GetConvertParameter<T>(string name, string methodName)
        {
            string value = ReadParameter(name);
            // An empty value counts as missing; the default(T) passed on is then never used.
            if (string.IsNullOrEmpty(value))
                throw new ParameterException("Parameter " + name + " is required", methodName);
            return GetConvertParameter(name, value, default(T), methodName);
        }

        /// <summary>
        /// A parameter from the route or the query, defaultValue when missing; not a T: ParameterException
        /// </summary>
        public T GetConvertParameter<T>(string name, T defaultValue, string methodName)
        {
            return GetConvertParameter(name, ReadParameter(name), defaultValue, methodName);
        }

        /// <summary>
        /// A parameter's value converted to T (enums by name or number), defaultValue when empty; not a T: ParameterException
        /// </summary>
        public T GetConvertParameter<T>(string name, string value, T defaultValue, string methodName)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            try
            {
                if (!typeof(T).IsEnum)
                    return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                // Case is ignored, so "out_of_place" parses. Any number parses too, so IsDefined
                // refuses, for example, "9" for a two-member enum.
                object parsed = Enum.Parse(typeof(T), value, true);
                if (Enum.IsDefined(typeof(T), parsed))
                    return (T)parsed;
            }
            catch (SystemException)
            {
            }
            // Reached on a conversion error (all derive from SystemException) or on an enum number
            // that names no member.
            throw new ParameterException("Parameter " + name + " has an invalid value: " + value, methodName);
        }

        /// <summary>
        /// The base URL of the request: scheme://host/pathbase/
        /// </summary>
        public string GetBaseUrl(HttpContext context)
        {
            return context.Request.Scheme + "://" + context.Request.Host + context.Request.PathBase + "/";
        }

        private string ReadParameter(string name)
        {
            // Route values win over the query. A repeated query key comes comma-joined, so
            // "?id=1&id=2" gives "1,2".
            return RouteData.Values[name]?.ToString() ?? Request.Query[name];
        }
    }
}
