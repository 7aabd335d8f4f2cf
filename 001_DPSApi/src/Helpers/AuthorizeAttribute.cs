/*
 * A role check for controllers and actions. The attribute hands its comma-separated role string to
 * AuthorizeFilter through TypeFilterAttribute. The filter then reads the UserId and Roles items
 * that an earlier middleware placed on the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPSApi;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Helpers
{
    /// <summary>
    /// [Authorize("role,role")]: 401 without a signed-in user, 403 without one of the roles
    /// (context.Items set by JwtMiddleware).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeAttribute : TypeFilterAttribute
    {
        public AuthorizeAttribute(string claim = "") : base(typeof(AuthorizeFilter))
        {
            // Arguments becomes the constructor argument of AuthorizeFilter.
            Arguments = new[] { claim };
        }
    }

    public class AuthorizeFilter : IAuthorizationFilter
    {
        readonly string[] _claim;

        public AuthorizeFilter(string claim)
        {
            // Empty entries are dropped, so "a,,b" gives two roles. An empty string gives none,
            // and then any signed-in user passes.
            _claim = claim.Split(",", StringSplitOptions.RemoveEmptyEntries);
        }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            if (context.HttpContext.Items["UserId"] == null)
            {
                context.Result = new JsonResult(new ApiResponse<string>("Unauthorized")) { StatusCode = StatusCodes.Status401Unauthorized };
                return;
            }

            var roles = (List<string>)context.HttpContext.Items["Roles"];
            // With "Admin,Doctor" and roles ["Doctor"], Any finds a match and no Result is set, so
            // the request goes on. The match is case-sensitive.
            if (_claim.Length > 0 && (roles == null || !_claim.Any(t => roles.Contains(t))))
            {
                context.Result = new JsonResult(new ApiResponse<string>("Forbidden")) { StatusCode = StatusCodes.Status403Forbidden };
            }
        }
    }
}
