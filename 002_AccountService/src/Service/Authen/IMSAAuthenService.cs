/*
 * Declares async authentication operations: several login variants that yield a UserToken, logout
 * and token checks that yield booleans, user lookup, and registration.
 */
using Models.ItemView;
using Models.Request;
using System.Threading.Tasks;
using AccountService;

namespace Service.Authen
{
    public interface IMSAAuthenService
    {
        Task<UserToken> Login(string username, string password);

        Task<UserToken> LoginElients(string username, string password);

        Task<UserToken> TokenLogin(string encryptedUserId, string encryptedPassword);

        Task<UserToken> SSOTokenLogin(string token);

        Task<bool> Logout(string token);

        Task<object> GetByUsername(string username);

        /// <summary>
        /// Returns the generated AccountService SOAP response type, so callers depend directly on
        /// that proxy contract.
        /// </summary>
        Task<RegisterAccountResponse> Register(string accountId, UserRequest user);

        Task<bool> RegisterSystemAsync(string username);

        Task<bool> Validate(string token);
    }
}
