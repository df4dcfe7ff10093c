using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace GALLANIX.WebServer.Services
{
    /// <summary>
    /// The signed-in user of a request
    /// </summary>
    public class WebSessionInfo
    {
        private readonly ClaimsPrincipal user;

        /// <summary>
        /// Constructor
        /// </summary>
        public WebSessionInfo(HttpContext context)
        {
            user = context?.User;
        }

        /// <summary>
        /// The user's locale id: sign-in gives none, so 0, the default locale
        /// </summary>
        public int LocaleId => 0;

        /// <summary>
        /// Gets the signed-in user; leaves the values as they are when anonymous
        /// </summary>
        public void GetLoggedInUserInfo(ref Guid authKey, ref int userId, ref string username)
        {
            if (user?.Identity?.IsAuthenticated != true)
                return;
            userId = int.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier));
            username = user.Identity.Name;
        }

        /// <summary>
        /// Gets the signed-in user; null when anonymous
        /// </summary>
        public void GetLoggedInUserInfo(ref CvEntitiesMsg.UserEntity user)
        {
            Guid authKey = Guid.Empty;
            int userId = 0;
            string username = null;
            GetLoggedInUserInfo(ref authKey, ref userId, ref username);
            user = username == null ? null : new CvEntitiesMsg.UserEntity { userId = userId, userName = username };
        }
    }
}
