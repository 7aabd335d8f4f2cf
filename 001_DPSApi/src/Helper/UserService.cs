/*
 * Gives access to the identity values JwtMiddleware stored in the current HttpContext.Items, and
 * keeps a block list of logged-out tokens. That list lives under "BlockTokens" in this process's
 * IMemoryCache, so a restart empties it and other server instances do not see it. Logout adds
 * tokens to the list, and JwtMiddleware skips any token on it. Validate checks a token's signature
 * and expiry with the same parameters the middleware uses.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Http;
using Repository;
using Microsoft.IdentityModel.Tokens;
using System.Text;

namespace DPSApi.Helper
{
    public class UserService : IUserService
    {
        private readonly AppSettings _appSettings;
        private IHttpContextAccessor _httpContextAccessor;
        private IMemoryCache _cache;
        public UserService(IOptions<AppSettings> appSettings, IMemoryCache cache, IHttpContextAccessor httpContextAccessor)
        {
            _appSettings = appSettings.Value;
            _cache = cache;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// The first call stores an empty list. Later calls return that same cached list object, so
        /// adding to it changes what every later reader sees.
        /// </summary>
        public List<string> GetBlockTokens()
        {
            var tokens = new List<string>();
            if (!_cache.TryGetValue("BlockTokens", out tokens))
            {
                tokens = new List<string>();
                _cache.Set("BlockTokens", tokens);
            }
            return tokens;
        }

        /// <summary>
        /// If the key is absent the cast gives null, which is returned as it is. If there is no
        /// HttpContext, the exception is caught and "" is returned.
        /// </summary>
        public string GetFullNameOnline()
        {
            var fullname = string.Empty;
            try
            {
                fullname = (string)_httpContextAccessor.HttpContext.Items["FullName"];
            }
            catch (Exception)
            {
            }
            return fullname;
        }

        /// <summary>
        /// Unlike the getters that catch exceptions, this throws when there is no HttpContext, and
        /// returns null when no roles were attached.
        /// </summary>
        public List<string> GetRoles()
        {
            return (List<string>) _httpContextAccessor.HttpContext.Items["Roles"];
        }

        public string GetShareCasestudyIdToken()
        {
            var csId = string.Empty;
            try
            {
                // Returns null for a request without a matched share token, and "" when there is
                // no HttpContext.
                csId = (string)_httpContextAccessor.HttpContext.Items["ShareCSId"];
            }
            catch (Exception)
            {
            }
            return csId;
        }

        public string GetSystemCodeId()
        {
            // Throws when there is no HttpContext, and returns null when the key is absent.
            return (string) _httpContextAccessor.HttpContext.Items["SystemCode"];
        }

        public string GetUserIdOnline()
        {
            return (string)_httpContextAccessor.HttpContext.Items["UserId"];
        }

        public string GetUsernameOnline()
        {
            var username = string.Empty;
            try
            {
                username = (string)_httpContextAccessor.HttpContext.Items["Username"];
            }
            catch (Exception)
            {
            }
            return username;
        }

        /// <summary>
        /// Logout khi đăng nhập ở nơi khác
        /// </summary>
        public void Logout(string token)
        {
            // A token already on the list is not added a second time. Set then stores the same
            // list object again.
            var tokens = GetBlockTokens();
            if (!tokens.Contains(token))
            {
                tokens.Add(token);
            }
            _cache.Set("BlockTokens", tokens);
        }

        /// <summary>
        /// Returns true for any token with a valid signature that has not expired. Unlike the
        /// middleware, it does not check the block list or the user record.
        /// </summary>
        public bool Validate(string token)
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                var key = Encoding.ASCII.GetBytes(_appSettings.Secret);
                tokenHandler.ValidateToken(token, new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(key),
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    // set clockskew to zero so tokens expire exactly at token expiration time (instead of 5 minutes later)
                    ClockSkew = TimeSpan.Zero
                }, out SecurityToken validatedToken);

                var jwtToken = (JwtSecurityToken)validatedToken;
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
