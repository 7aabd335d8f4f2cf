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
            _accountServiceSoapClient = (AccountService.AccountServiceSoapClient)accountServiceSoap;
            _usersRepository = usersRepository;
            _roleRepository = roleRepository;
        }

        public async Task<object> GetByUsername(string username)
        {
            var elronexSystemId = _settings.Value.SystemId;
            var regParamJson = JsonConvert.SerializeObject(new { username = username });
            var regAccountResponse = _accountServiceSoapClient.CheckUserAccountExistedAsync(elronexSystemId, regParamJson);
            var jsonString2 = await regAccountResponse;
            return JsonConvert.DeserializeObject<object>(jsonString2.Body.
                CheckUserAccountExistedResult);
        }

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
                    $"res = {(int)6}");
                return null;
            }
            if (!ValidationObject.ValidObjectId(accountId))
            {
                LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                    $"res = {(int)7}");
                return null;
            }
            if (existUser != null)
            {
                var Token = generateJwtToken(existUser, existUser.Roles);
                return new UserToken()
                {
                    Value = Token,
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

        public async Task<CheckUserAccountResultModel> ELRONEXLogin(string username, string password)
        {
            var encryptPass = "";
            if (Utilities.Utilities.RSAEncrypt(_settings.Value.ELRONEXPublicKeyXML, password, ref encryptPass))
            {

                var regParamJson = JsonConvert.SerializeObject(new { username = username.Trim(), password = encryptPass});

                Task<AccountService.CheckUserAccountResponse> regAccountResponse;
                try
                {
                    regAccountResponse = _accountServiceSoapClient.CheckUserAccountAsync(_settings.Value.SystemId, regParamJson);
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger(typeof(ELRONEXAuthenService)).Fatal(ex.Message);
                    throw new Exception(SecurityError.Error.Code.ToString());

                }

                CheckUserAccountResultModel elronexResponse = JsonConvert.DeserializeObject<CheckUserAccountResultModel>(regAccountResponse.Result.Body.
                        CheckUserAccountResult);

                if (elronexResponse.code != 0)
                {
                    if (elronexResponse.code == 1)
                    {
                        LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            $"res = {(int)-1}");

                        return null;
                    }
                    if (elronexResponse.code == 2)
                    {
                        LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            $"res = {(int)2}");

                        return null;
                    }
                    if (elronexResponse.code == 3)
                    {
                        LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            $"res = {(int)3}");

                        return null;
                    }
                    var data = int.Parse(elronexResponse.code.ToString() + "0");
                    if (data == 0)
                    {
                        LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            $"res = {(int)-1}");

                        return null;
                    }
                    LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            $"res = {data}");

                    return null;
                }

                if (string.IsNullOrWhiteSpace(elronexResponse.id.ToString()))
                {
                    LogManager.GetLogger(typeof(ELRONEXAuthenService)).Info(
                            $"res = {(int)5}");
                    return null;

                }
                return elronexResponse;

            }
            else
            {
                throw new Exception(SecurityError.InValidKey.Code.ToString());

            }
        }

        public async Task<UserToken> LoginElients(string username, string password)
        {
            var ELRONEX = await ELRONEXLogin(username, password);
            if (ELRONEX == null)
            {
                return null;
            }

            var User = _usersRepository.GetUserByUserName(username);
            if (User == null)
            {
                return null;
            }

            var fullname = string.Empty;
            var userID = string.Empty;
            if (User != null)
            {
                var Token = generateJwtShortToken(User, new List<string>());
                return new UserToken()
                {
                    Value = Token,
                    FullName = User.FullName,
                    UserName = User.Username,
                    UserId = User.Id.ToString()
                };
            }
            else
            {
                return null;
            }
        }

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

            var info = "";
            var randomKey = new MongoObject().GenerateId(); //DES key
            Utilities.Utilities.RSAEncrypt(publickey, randomKey, ref info);

            //TripleDES encrypt using randomKey
            var encryptReg = Utilities.Utilities.TripleDESEncrypt(JsonConvert.SerializeObject(registerRequestParam), randomKey);
            var registerResponse = _accountServiceSoapClient.RegisterAccountAsync(elronexSystemId, info, encryptReg);
            var jsonString2 = await registerResponse;
            return jsonString2;
        }

        public async Task<bool> RegisterSystemAsync(string username)
        {
            var elronexSystemId = _settings.Value.SystemId;

            await _accountServiceSoapClient.RegisterSystemAsync(elronexSystemId, username);
            return true;
        }
        public async Task<UserToken> TokenLogin(string info1, string info2)
        {
            try
            {
                var username = "";
                var password = "";
                Utilities.Utilities.RSADecryptNoSlash(_settings.Value.SSOPrivateKey, info1, ref username);
                Utilities.Utilities.RSADecryptNoSlash(_settings.Value.SSOPrivateKey, info2, ref password);
                var user = _usersRepository.GetById(username);
                if (user == null || await ELRONEXLogin(user.Username, password) == null)
                {
                    return null;
                }
                var Token = new UserToken();
                var roles = _roleRepository.GetByUserID(user.Id).Select(t => t.Name).ToList();
                var jwtToken = generateJwtToken(user, roles);
                Token.UserId = user.Id.ToString();
                Token.Value = jwtToken;
                Token.FullName = user.FullName;
                Token.UserName = user.Username;
                Token.UserTypes = roles;
                return Token;
            }
            catch (Exception e)
            {
                LogManager.GetLogger("TokenLogin").Fatal(e);
                return null;
            }
        }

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

        public async Task<UserToken> SSOTokenLogin(string token)
        {
            try
            {
                var username = "";

                var decodedToken = Utilities.Utilities.DecodeBase64(token);
                Utilities.Utilities.RSADecryptNoSlash(_settings.Value.SSOPrivateKey, decodedToken, ref username);
                var user = _usersRepository.GetById(username);
                if (user == null)
                {
                    return null;
                }
                var Token = new UserToken();
                var roles = _roleRepository.GetByUserID(user.Id).Select(t => t.Name).ToList();
                var jwtToken = generateJwtToken(user, roles);
                Token.UserId = user.Id.ToString();
                Token.Value = jwtToken;
                Token.FullName = user.FullName;
                Token.UserName = user.Username;
                Token.UserTypes = roles;
                return Token;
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
