/*
 * Contract for token logout, validation and the blocked-token list, and for reading the signed-in
 * user's roles, id, username, full name, system code id and share token.
 */
#region

using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Utilities;

#endregion

namespace DPSApi.Helper
{
    public interface IUserService
    {
        public void Logout(string token);
        public bool Validate(string token);
        public List<string> GetBlockTokens();
        public List<string> GetRoles();
        public string GetUserIdOnline();
        public string GetUsernameOnline();
        public string GetFullNameOnline();
        public string GetSystemCodeId();
        public string GetShareCasestudyIdToken();
    }
}
