// Stand-in for the product's sign-in service: a request that carries an Authtoken header is signed in as the
// user in the settings (SignIn:UserId, SignIn:UserName); one without it stays anonymous.
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Stubs
{
    /// <summary>
    /// Stand-in for sign-in
    /// </summary>
    public class SignInStandIn
    {
        private readonly RequestDelegate next;
        private readonly IConfiguration settings;

        /// <summary>
        /// Constructor
        /// </summary>
        public SignInStandIn(RequestDelegate next, IConfiguration settings)
        {
            this.next = next;
            this.settings = settings;
        }

        /// <summary>
        /// Signs the request in where it carries an Authtoken header
        /// </summary>
        public Task Invoke(HttpContext context)
        {
            if (context.Request.Headers.ContainsKey("Authtoken"))
            {
                Claim[] claims = { new Claim(ClaimTypes.NameIdentifier, settings["SignIn:UserId"]), new Claim(ClaimTypes.Name, settings["SignIn:UserName"]) };
                context.User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Authtoken"));
            }
            return next(context);
        }
    }
}
