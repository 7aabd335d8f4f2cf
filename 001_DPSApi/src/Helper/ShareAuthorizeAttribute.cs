/*
 * Authorization filter that admits either a signed-in user holding one of a comma-separated list
 * of roles, or a share-link visitor limited to one case study. It reads the UserId, ShareCSId and
 * Roles values that JwtMiddleware put into HttpContext.Items.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;


namespace DPSApi.Helper
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ShareAuthorizeAttribute : TypeFilterAttribute
    {
        /// <summary>
        /// TypeFilterAttribute hands this claim string to the ShareAuthorizeFilter constructor.
        /// </summary>
        public ShareAuthorizeAttribute(string claim) : base(typeof(ShareAuthorizeFilter))
        {
            Arguments = new[] { claim };
        }
    }

    public class ShareAuthorizeFilter : IAuthorizationFilter
    {
        readonly string[] _claim;
        /// <summary>
        /// Create instance of ShareAuthorizeFilter
        /// </summary>
        public ShareAuthorizeFilter(string claim)
        {
            // "Admin,Doctor" becomes ["Admin","Doctor"]. Entries are not trimmed, so "Admin,
            // Doctor" yields " Doctor", which matches no role.
            _claim = claim.Split(",");
        }
        /// <summary>
        /// Implement User Authorization Based On Required Claim
        /// </summary>
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var userId = context.HttpContext.Items["UserId"];
            // No user means the request can only pass as a share-link visitor.
            if (userId == null)
            {
                //Chưa đăng nhập
                var shareCaseStudyId = context.HttpContext.Items["ShareCSId"];
                if(shareCaseStudyId == null)
                {
                    context.Result = new JsonResult(new ApiResponse<string>("Unauthorized")) { StatusCode = StatusCodes.Status401Unauthorized };
                }
                // a share link reads its own case study only
                else if (context.RouteData.Values.TryGetValue("casestudyId", out var casestudyId) && !shareCaseStudyId.Equals(casestudyId))
                {
                    context.Result = new OkObjectResult(new Result(Utilities.ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // Share visitors never reach the role check.
                return;
            }

            if (_claim != null && _claim.Length > 0)
            {
                var roles = (List<string>) context.HttpContext.Items["Roles"];
                if (roles == null || roles.Count == 0)
                {
                    context.Result = new JsonResult(new ApiResponse<string>("Forbidden")) { StatusCode = StatusCodes.Status403Forbidden };
                    return;
                }

                // One matching role is enough, and the comparison is exact and case-sensitive:
                // "Admin,Doctor" passes roles ["Doctor"] but not ["doctor"].
                bool isContain = _claim.Any(t => roles.Contains(t));
                if (!isContain)
                {
                    context.Result = new JsonResult(new ApiResponse<string>("Forbidden")) { StatusCode = StatusCodes.Status403Forbidden };
                }
            }
        }
    }
}
