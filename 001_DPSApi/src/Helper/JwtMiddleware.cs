/*
 * Middleware that reads the Authorization and ShareToken headers and, for each one that checks
 * out, writes identity values into HttpContext.Items, then always passes the request on. A bearer
 * token is checked against the block list in UserService, validated with the shared secret, and
 * its user is reloaded from the repository. A share token is looked up as a valid shared case
 * study. Any failure just leaves the keys unset, so the authorize filters that read UserId, Roles
 * and ShareCSId decide whether to reject the request.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Repository;
using System;
using Repository.IRepository;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Tokens;

namespace DPSApi.Helper
{
    public class JwtMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly AppSettings _appSettings;
        private readonly IUsersRepository _usersRepository;
        private readonly ISharedCasestudyRepository _sharedCasestudyRepository;

        public JwtMiddleware(RequestDelegate next, IOptions<AppSettings> appSettings, IUsersRepository usersRepository, ISharedCasestudyRepository sharedCasestudyRepository)
        {
            _next = next;
            _appSettings = appSettings.Value;
            _usersRepository = usersRepository;
            _sharedCasestudyRepository = sharedCasestudyRepository;
        }

        /// <summary>
        /// The share lookup uses the repository passed in for this request, while the user lookup
        /// uses the field set by the constructor.
        /// </summary>
        public async Task Invoke(HttpContext context, IUserService userService, ISharedCasestudyRepository sharedCasestudyRepository)
        {
            // Keeps the last space-separated part, so "Bearer abc" and a bare "abc" both yield
            // "abc".
            var token = context.Request.Headers["Authorization"].FirstOrDefault()?.Split(" ").Last();
            var shareToken = context.Request.Headers["ShareToken"].FirstOrDefault()?.Split(" ").Last();

            if (!string.IsNullOrEmpty(token))
                attachUserToContext(context, userService, token);
            if (!string.IsNullOrEmpty(shareToken))
                attachCSToContext(context, sharedCasestudyRepository, shareToken);
            // Runs whether or not either header attached anything.
            await _next(context);
        }

        private void attachUserToContext(HttpContext context, IUserService userService, string token)
        {
            try
            {
                var blackTokens = userService.GetBlockTokens();
                // A token added by UserService.Logout is ignored here even while its signature and
                // lifetime still pass.
                if (blackTokens.Contains(token))
                {
                    return;
                }

                var tokenHandler = new JwtSecurityTokenHandler();
                var key = Encoding.ASCII.GetBytes(_appSettings.Secret);
                // Throws on a bad signature or expiry. With ClockSkew at zero a token stops
                // working exactly at its exp time. The catch below turns any throw into an
                // anonymous request.
                tokenHandler.ValidateToken(token, new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(key),
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ClockSkew = TimeSpan.Zero
                }, out SecurityToken validatedToken);

                var jwtToken = (JwtSecurityToken)validatedToken;
                // First throws when the claim is absent, which also ends in the silent catch.
                var userId = jwtToken.Claims.First(x => x.Type == "UserId").Value;
                if (string.IsNullOrEmpty(userId))
                {
                    return;
                }

                var user = _usersRepository.GetById(userId);
                // Disabled users get no identity even with a valid token.
                if (user == null || user.Disable)
                {
                    return;
                }

                // FullName and Roles come from the stored user, not the token, so a role change
                // takes effect on the user's next request.
                var username = jwtToken.Claims.First(x => x.Type == "Username").Value;
                var fullname = user.FullName;
                var roles = user.Roles;

                context.Items["UserId"] = userId;
                context.Items["Username"] = username;
                context.Items["FullName"] = fullname;
                context.Items["Roles"] = roles;
            }
            catch (Exception)
            {
            }
        }

        private void attachCSToContext(HttpContext context, ISharedCasestudyRepository sharedCasestudyRepository, string shareToken)
        {
            try
            {
                var sharedCS = sharedCasestudyRepository.GetValidByToken(shareToken);
                // Only a non-null result sets ShareCSId. Matching it against the requested case
                // study is left to ShareAuthorizeFilter.
                if (sharedCS != null)
                {
                    context.Items["ShareCSId"] = sharedCS.CasestudyId;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
