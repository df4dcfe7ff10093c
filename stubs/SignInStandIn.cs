// Stand-in for the product's sign-in service: a request that carries an Authtoken header is signed in as the
// user in the settings (SignIn:UserId, SignIn:UserName); one without it stays anonymous.
using System.Security.Claims;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;

namespace Stubs
{
    /// <summary>
    /// Stand-in for sign-in
    /// </summary>
    public static class SignInStandIn
    {
        /// <summary>
        /// Signs in each request that carries an Authtoken header
        /// </summary>
        public static void UseSignInStandIn(this WebApplication app)
        {
            IConfiguration settings = app.Configuration;
            app.Use((context, next) =>
            {
                if (context.Request.Headers.ContainsKey("Authtoken"))
                {
                    Claim[] claims = { new Claim(ClaimTypes.NameIdentifier, settings["SignIn:UserId"]), new Claim(ClaimTypes.Name, settings["SignIn:UserName"]) };
                    context.User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Authtoken"));
                }
                return next(context);
            });
        }
    }
}
