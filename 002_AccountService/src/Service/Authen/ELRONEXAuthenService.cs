/*
 * Authenticates users against an external account directory reached through a SOAP client, and
 * issues HMAC-signed JWTs for users found in the local user repository. Password logins go through
 * ELRONEXLogin, which RSA-encrypts the password, asks the directory to check it and logs a numeric
 * status for its result code. Login, LoginElients and TokenLogin each call ELRONEXLogin first and
 * then load the local user, so a user needs both a directory account and a local record.
 * SSOTokenLogin instead takes a user id recovered by RSA decryption and does not contact the
 * directory. Tokens come from a 30-day or a 30-minute generator, both keyed by the Secret setting
 * that Validate checks against.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Utilities;
using log4net;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Models;
using Models.ItemView;
using Newtonsoft.Json;
using Repository;
using Repository.IRepository;


namespace Service.Authen
{
    public class ELRONEXAuthenService : IMSAAuthenService
    {
        private readonly IOptions<AppSettings> _settings;
        private readonly AccountService.AccountServiceSoapClient _accountServiceSoapClient;
        private readonly IUsersRepository _usersRepository;
        private readonly IRoleRepository _roleRepository;
        public ELRONEXAuthenService(IOptions<AppSettings> setting, AccountService.AccountServiceSoap accountServiceSoap, IUsersRepository usersRepository, IRoleRepository roleRepository)
        {
            _settings = setting;
            // The client is held as the concrete type, so this cast throws InvalidCastException if
            // any other implementation of the interface is injected.
            _accountServiceSoapClient = (AccountService.AccountServiceSoapClient)accountServiceSoap;
            _usersRepository = usersRepository;
            _roleRepository = roleRepository;
        }

        /// <summary>
        /// Sends the SystemId and a JSON object holding the username to the directory's existence
        /// check. The reply string is parsed into an untyped object, so callers get whatever JSON
        /// structure the directory returns.
        /// </summary>
        public async Task<object> GetByUsername(string username)
        {
            var elronexSystemId = _settings.Value.SystemId;
            var paramJson = JsonConvert.SerializeObject(new { username = username });
            var existedResponse = await _accountServiceSoapClient.CheckUserAccountExistedAsync(elronexSystemId, paramJson);
            return JsonConvert.DeserializeObject<object>(existedResponse.Body.
                CheckUserAccountExistedResult);
        }

        /// <summary>
        /// Requires both a directory match and a local user with the same username. The id returned
        /// by the directory must RSA-decrypt with PrivateKeyXML and then form a valid object id.
        /// Failing either step logs status 6 or 7 and returns null, as does a missing local user.
        /// </summary>
        public async Task<UserToken> Login(string username, string password)
        {
            var elronexAccount = await ELRONEXLogin(username, password);
            if (elronexAccount == null)
            {
                return null;
            }
            var existUser = _usersRepository.GetUserByUserName(username);
            var fullname = string.Empty;
            var userID = string.Empty;
            var accountId = "";
            if (!Utilities.Utilities.RSADecrypt(_settings.Value.PrivateKeyXML, elronexAccount.id.ToString(), ref accountId))
            {
                LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                    "res = 6");
                return null;
            }
            if (!ValidationObject.ValidObjectId(accountId))
            {
                LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                    "res = 7");
                return null;
            }
            if (existUser != null)
            {
                // Roles come from the local user record, not from the role repository as in
                // TokenLogin. They reach the caller only through UserTypes, because the token's
                // claims hold no roles.
                var token = generateJwtToken(existUser, existUser.Roles);
                return new UserToken()
                {
                    Value = token,
                    FullName = existUser.FullName,
                    UserName = existUser.Username,
                    UserId = existUser.Id.ToString(),
                    UserTypes = existUser.Roles
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the directory's parsed reply on success and null on any rejected reply or one
        /// without an id, logging a numeric status. It throws only when the password cannot be
        /// RSA-encrypted (InValidKey code) or the SOAP call fails while starting (Error code).
        /// </summary>
        public async Task<CheckUserAccountResultModel> ELRONEXLogin(string username, string password)
        {
            var encryptPass = "";
            if (Utilities.Utilities.RSAEncrypt(_settings.Value.ELRONEXPublicKeyXML, password, ref encryptPass))
            {

                // Only the username is trimmed; the password is encrypted exactly as given, so
                // surrounding spaces stay part of it.
                var paramJson = JsonConvert.SerializeObject(new { username = username.Trim(), password = encryptPass});

                Task<AccountService.CheckUserAccountResponse> checkResponse;
                try
                {
                    // The call is not awaited here. The try covers only starting the request, and
                    // reading Result below blocks until the reply arrives, outside this handler.
                    checkResponse = _accountServiceSoapClient.CheckUserAccountAsync(_settings.Value.SystemId, paramJson);
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger(typeof(ELRONEXAuthenService)).Fatal(ex.Message);
                    throw new Exception(SecurityError.Error.Code.ToString());

                }

                CheckUserAccountResultModel elronexResponse = JsonConvert.DeserializeObject<CheckUserAccountResultModel>(checkResponse.Result.Body.
                        CheckUserAccountResult);

                // Code 0 means success. Codes 1, 2 and 3 log fixed statuses, with code 1 logged as
                // -1.
                if (elronexResponse.code != 0)
                {
                    if (elronexResponse.code == 1)
                    {
                        LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            "res = -1");

                        return null;
                    }
                    if (elronexResponse.code == 2)
                    {
                        LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            "res = 2");

                        return null;
                    }
                    if (elronexResponse.code == 3)
                    {
                        LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            "res = 3");

                        return null;
                    }
                    // Any other code is logged with a zero appended to its decimal text. For
                    // example, code 4 becomes "40", is parsed to 40 and logs "res = 40".
                    var resCode = int.Parse(elronexResponse.code.ToString() + "0");
                    if (resCode == 0)
                    {
                        LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            "res = -1");

                        return null;
                    }
                    LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            $"res = {resCode}");

                    return null;
                }

                // A success reply still needs a non-blank id, which Login decrypts afterwards;
                // without one, status 5 is logged.
                if (string.IsNullOrWhiteSpace(elronexResponse.id.ToString()))
                {
                    LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            "res = 5");
                    return null;

                }
                return elronexResponse;

            }
            else
            {
                // Raised when the password cannot be encrypted with ELRONEXPublicKeyXML, before
                // any request is sent.
                throw new Exception(SecurityError.InValidKey.Code.ToString());

            }
        }

        /// <summary>
        /// Runs the same directory and local-user checks as Login but does not decrypt the returned
        /// id. The token lasts 30 minutes and is built with an empty role list, and the result
        /// leaves UserTypes unset.
        /// </summary>
        public async Task<UserToken> LoginElients(string username, string password)
        {
            var elronexAccount = await ELRONEXLogin(username, password);
            if (elronexAccount == null)
            {
                return null;
            }

            var user = _usersRepository.GetUserByUserName(username);
            if (user == null)
            {
                return null;
            }

            var fullname = string.Empty;
            var userID = string.Empty;
            if (user != null)
            {
                var token = generateJwtShortToken(user, new List<string>());
                return new UserToken()
                {
                    Value = token,
                    FullName = user.FullName,
                    UserName = user.Username,
                    UserId = user.Id.ToString()
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a new account to the directory using hybrid encryption. The payload JSON, with the
        /// password replaced by its MD5 hash, is TripleDES-encrypted under a fresh key. That key is
        /// then RSA-encrypted with the directory's public key, so only the holder of the matching
        /// private key can recover it.
        /// </summary>
        public async Task<AccountService.RegisterAccountResponse> Register(string accountId, Models.Request.UserRequest user)
        {
            var publickey = _settings.Value.ELRONEXPublicKeyXML;

            var elronexSystemId = _settings.Value.SystemId;

            var registerRequestParam = new
            {
                accountId = accountId,
                username = user.Username,
                email = user.Email,
                password = Utilities.Utilities.GetMd5Hash(user.Password),
                phoneNo = user.PhoneNo
            };

            var encryptedKey = "";
            // A newly generated object id string serves as the symmetric key for this request.
            var randomKey = new MongoObject().GenerateId(); //DES key
            Utilities.Utilities.RSAEncrypt(publickey, randomKey, ref encryptedKey);

            //TripleDES encrypt using randomKey
            var encryptReg = Utilities.Utilities.TripleDESEncrypt(JsonConvert.SerializeObject(registerRequestParam), randomKey);
            // The raw SOAP response is returned unchanged for the caller to interpret.
            return await _accountServiceSoapClient.RegisterAccountAsync(elronexSystemId, encryptedKey, encryptReg);
        }

        /// <summary>
        /// Registers the username under this system's SystemId at the directory. It returns true
        /// whenever the call completes, and exceptions from the call reach the caller.
        /// </summary>
        public async Task<bool> RegisterSystemAsync(string username)
        {
            var elronexSystemId = _settings.Value.SystemId;

            await _accountServiceSoapClient.RegisterSystemAsync(elronexSystemId, username);
            return true;
        }
        /// <summary>
        /// Both arguments are RSA-decrypted with SSOPrivateKey. The user is then loaded by id, and
        /// the decrypted password is checked against the directory under that user's username. Any
        /// exception, including those ELRONEXLogin throws, is logged and turned into null.
        /// </summary>
        public async Task<UserToken> TokenLogin(string encryptedUserId, string encryptedPassword)
        {
            try
            {
                var userId = "";
                var password = "";
                Utilities.Utilities.RSADecryptNoSlash(_settings.Value.SSOPrivateKey, encryptedUserId, ref userId);
                Utilities.Utilities.RSADecryptNoSlash(_settings.Value.SSOPrivateKey, encryptedPassword, ref password);
                var user = _usersRepository.GetById(userId);
                if (user == null || await ELRONEXLogin(user.Username, password) == null)
                {
                    return null;
                }
                var userToken = new UserToken();
                // Role names come from the role repository for this user id. They fill UserTypes,
                // while the token's claims carry no roles.
                var roles = _roleRepository.GetByUserID(user.Id).Select(t => t.Name).ToList();
                var jwtToken = generateJwtToken(user, roles);
                userToken.UserId = user.Id.ToString();
                userToken.Value = jwtToken;
                userToken.FullName = user.FullName;
                userToken.UserName = user.Username;
                userToken.UserTypes = roles;
                return userToken;
            }
            catch (Exception e)
            {
                LogManager.GetLogger("TokenLogin").Fatal(e);
                return null;
            }
        }

        /// <summary>
        /// Accepts a token only if its HMAC signature matches the Secret setting and it has not
        /// expired; issuer and audience are not checked. Any validation exception, including one
        /// for a malformed token, yields false.
        /// </summary>
        public async Task<bool> Validate(string token)
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                var key = Encoding.ASCII.GetBytes(_settings.Value.Secret);
                tokenHandler.ValidateToken(token, new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(key),
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    // set clockskew to zero so tokens expire exactly at token expiration time (instead of 5 minutes later)
                    ClockSkew = TimeSpan.Zero
                }, out var validatedToken);

                var jwtToken = (JwtSecurityToken)validatedToken;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> Logout(string token)
        {
            // the directory keeps no session: a token of ours ends when it expires
            return await Validate(token);
        }

        /// <summary>
        /// Base64-decodes the token and RSA-decrypts the result with SSOPrivateKey to get a user
        /// id, then issues a 30-day token for that local user. Unlike TokenLogin, it checks no
        /// password with the directory. Failures log under the same TokenLogin logger name and
        /// return null.
        /// </summary>
        public async Task<UserToken> SSOTokenLogin(string token)
        {
            try
            {
                var userId = "";

                var decodedToken = Utilities.Utilities.DecodeBase64(token);
                Utilities.Utilities.RSADecryptNoSlash(_settings.Value.SSOPrivateKey, decodedToken, ref userId);
                var user = _usersRepository.GetById(userId);
                if (user == null)
                {
                    return null;
                }
                var userToken = new UserToken();
                var roles = _roleRepository.GetByUserID(user.Id).Select(t => t.Name).ToList();
                var jwtToken = generateJwtToken(user, roles);
                userToken.UserId = user.Id.ToString();
                userToken.Value = jwtToken;
                userToken.FullName = user.FullName;
                userToken.UserName = user.Username;
                userToken.UserTypes = roles;
                return userToken;
            }
            catch (Exception e)
            {
                LogManager.GetLogger("TokenLogin").Fatal(e);
                return null;
            }
            
        }

        private string generateJwtToken(User user, List<string> roles)
        {
            // generate token that is valid for 30 days
            var tokenHandler = new JwtSecurityTokenHandler();
            // Both generators and Validate derive the key from Secret in the same way, so any
            // token issued here validates until it expires.
            var key = Encoding.ASCII.GetBytes(_settings.Value.Secret);
            var claims = GetUserRoleClaims(user, roles);

            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Expires = DateTime.Now.AddDays(30),
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(key), SecurityAlgorithms.HmacSha256Signature)
            };
            var token = tokenHandler.CreateToken(tokenDescriptor);
            return tokenHandler.WriteToken(token);
        }

        /// <summary>
        /// Matches generateJwtToken except for the 30-minute lifetime.
        /// </summary>
        private string generateJwtShortToken(User user, List<string> roles)
        {
            // generate token that is valid for 30 minutes
            var tokenHandler = new JwtSecurityTokenHandler();
            var key = Encoding.ASCII.GetBytes(_settings.Value.Secret);
            var claims = GetUserRoleClaims(user, roles);

            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Expires = DateTime.Now.AddMinutes(30),
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(key), SecurityAlgorithms.HmacSha256Signature)
            };
            var token = tokenHandler.CreateToken(tokenDescriptor);
            return tokenHandler.WriteToken(token);
        }

        /// <summary>
        /// The claims are always the user's id, username and GetFullName value. The roles argument
        /// is not added, so tokens carry no role claims.
        /// </summary>
        private IEnumerable<Claim> GetUserRoleClaims(User user, List<string> roles)
        {
            var claims = new List<Claim>
            {
                new Claim("UserId", user.Id.ToString()),
                new Claim("Username", user.Username),
                new Claim("FullName", user.GetFullName())
            };
            return claims;
        }
    }
}
