/*
 * Serves the user-management HTTP API: it lists, pages, creates, edits and enables or disables
 * local user records kept through the user repository. The branch endpoint looks up the caller's
 * own record and returns its branches. Creating a user needs the external authentication service:
 * Register creates a new remote account and AddByUsername imports an existing one. Either way, the
 * remote reply carries RSA-encrypted values that are decrypted with the configured private key
 * before the local record is saved. Every action catches its own exceptions and logs them as
 * fatal. Success, validation failure and error all return HTTP 200 with a Result body, so callers
 * must inspect the Result rather than the status code.
 */
using DPSApi.Helper;
using AccountService;
using DPSApi.Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using MongoDB.Bson;
using Models;
using Models.ItemView;
using Models.Request;
using Newtonsoft.Json;
using Repository;
using Repository.IRepository;
using Service.Authen;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace DPSApi.Controllers
{
    /// <summary>
    /// Every action inherits the class-level role filter, and most add their own filter as well.
    /// What the combined filters require is decided by the Authorize helper.
    /// </summary>
    [Produces("application/json")]
    [Route("api/User")]
    [global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
    public class UserController : ControllerBase
    {
        /// <summary>
        /// Collaborators are injected by the constructor and only read afterwards, apart from
        /// _settings, which is not readonly but is assigned only there.
        /// </summary>
        private readonly IUsersRepository _userRepository;
        private readonly IBranchRepository _branchRepository;
        private readonly IMSAAuthenService _ELRONEXAuthenService;
        private readonly IUserService _userService;
        private IOptions<AppSettings> _settings;
        private readonly AccountServiceSoapClient accountServiceSoapClient;
        readonly ILog log = LogManager.GetLogger(typeof(UserController));
        public UserController(IUsersRepository userRepository, IOptions<AppSettings> settings, AccountServiceSoap _accountServiceSoap, IMSAAuthenService ELRONEXAuthenService, IBranchRepository branchRepository, IUserService userService
            )
        {
            _userRepository = userRepository;
            _settings = settings;
            _ELRONEXAuthenService = ELRONEXAuthenService;
            // The cast to the concrete client throws InvalidCastException at construction if the
            // container supplies any other implementation of AccountServiceSoap.
            accountServiceSoapClient = (AccountServiceSoapClient)_accountServiceSoap;
            _branchRepository = branchRepository;
            _userService = userService;
        }

        /// <summary>
        /// Keyword search with skip/take paging that returns the summary shape of each user. The
        /// total row count is fetched but not included in the response.
        /// </summary>
        [HttpPost]
        [Route("Search")]
        [global::Helpers.Authorize("Quản lý user")]
        public IActionResult Search([FromBody]GeneralSearchRequest request)
        {
            if (!ModelState.IsValid) return Ok(new Result(ModelState));
            try
            {
                int totalRow = 0;

                // FilterUser fills totalRow through the out parameter alongside the returned page.
                List<User> listUser = _userRepository.FilterUser(request.Keyword, request.Skip, request.Take, out totalRow);

                List<UserSearchResponse> listUserResponse = new List<UserSearchResponse>();

                foreach (User item in listUser)
                {
                    listUserResponse.Add(new UserSearchResponse(item));
                }
                return Ok(new Result(true, listUserResponse));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Paged listing driven by the search-and-sort request. The result is wrapped in a
        /// PageResponse, so the client gets the total count together with the page.
        /// </summary>
        [HttpPost]
        [Route("Get")]
        [global::Helpers.Authorize("Quản lý user")]
        public IActionResult GetAll([FromBody]SearchAndSortRequest request)
        {
            if (!ModelState.IsValid) return Ok(new Result(ModelState));
            try
            {
                int totalRow = 0;
                // This overload takes the whole request object, unlike the keyword/skip/take
                // overload used by Search.
                List<User> listUser = _userRepository.FilterUser(request, out totalRow);
                List<UserResponse> listUserResponse = new List<UserResponse>();

                foreach (User item in listUser)
                {
                    listUserResponse.Add(new UserResponse(item));
                }

                // totalRow is the repository's total match count, not listUserResponse.Count.
                return Ok(new Result(true, new PageResponse(totalRow, listUserResponse)));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Same query and paging as GetAll, but each user is projected to the role-focused response
        /// shape.
        /// </summary>
        [HttpPost]
        [Route("Role")]
        [global::Helpers.Authorize("Quản lý user")]
        public IActionResult GetUsersRole([FromBody]SearchAndSortRequest request)
        {
            if (!ModelState.IsValid) return Ok(new Result(ModelState));
            try
            {
                int totalRow = 0;
                List<User> listUser = _userRepository.FilterUser(request, out totalRow);
                List<UserRoleResponse> listUserResponse = new List<UserRoleResponse>();

                foreach (User item in listUser)
                {
                    UserRoleResponse userRoleResponse = new UserRoleResponse(item);
                    listUserResponse.Add(userRoleResponse);
                }

                return Ok(new Result(true, new PageResponse(totalRow, listUserResponse)));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Carries only the class-level role filter. It resolves the caller from the user service
        /// rather than from a route or body parameter.
        /// </summary>
        [HttpGet]
        [Route("Branch")]
        public IActionResult GetBranch()
        {
            try
            {
                var userId = _userService.GetUserIdOnline();
                // If the online user id has no stored record, user is null and the next line
                // throws, which the catch turns into the generic error result.
                var user = _userRepository.GetById(userId);
                List<string> lstbranchIds = user.Branchs;
                // The branch ids stored on the user are resolved to full branch documents in one
                // repository call.
                var lstBranch = _branchRepository.GetByIds(lstbranchIds);

                return Ok(new Result(true, lstBranch));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Local duplicate checks run first on the username, then on the email. Only then is the
        /// remote service consulted, so a local conflict never reaches it.
        /// </summary>
        [HttpPost]
        [Route("Register")]
        [global::Helpers.Authorize("Quản lý user")]
        public async System.Threading.Tasks.Task<IActionResult> Register([FromBody] UserRequest request)
        {
            if (!ModelState.IsValid) return Ok(new Result(ModelState));
            try
            {
                User user_check = _userRepository.GetUserByUserName(request.Username);
                if (user_check != null) return Ok(new Result("Tên đăng nhập đã tồn tại"));
                List<User> check = _userRepository.GetUsersByEmail(request.Email);
                // Any existing user with the same email blocks registration, whether or not the
                // username differs.
                if (check.Count >= 1) return Ok(new Result("Email người dùng đã tồn tại"));
                User user = new User();

                // accountId is generated locally and sent to the remote register call. The user's
                // stored Id is replaced later by the decrypted id that the service returns.
                string accountId = user.GenerateId();
                string privateKey = _settings.Value.PrivateKeyXML;
                dynamic elronexUser = await _ELRONEXAuthenService.GetByUsername(request.Username);
                // A nonzero code from the username lookup is the only path that creates an
                // account. A zero code falls through to the "username already exists" reply at the
                // end.
                if (elronexUser.code != 0)
                {
                    var response = await _ELRONEXAuthenService.Register(accountId, request);
                    // RegisterAccountResult is a JSON string inside the SOAP response body. It is
                    // parsed dynamically, so a missing code or accountId member throws at runtime
                    // and lands in the outer catch.
                    dynamic rs = JsonConvert.DeserializeObject<dynamic>(response.Body.RegisterAccountResult);
                    log.Info("RegisterAccountAsync rs: " + rs);

                    if (rs.code == 0)
                    {
                        string id = "";
                        // The returned accountId is RSA-encrypted with the configured private key;
                        // on failure the error is logged and no user is stored.
                        if (!Utilities.Utilities.RSADecrypt(privateKey, rs.accountId.ToString(), ref id))
                        {
                            log.Fatal("Username : " + request.Username + " Id : " + elronexUser.id);
                            return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
                        }
                        user.Id = id;
                        //get first name
                        for (int i = request.FullName.Length - 1; i >= 0; i--)
                        {
                            // The loop scans from the end of FullName and copies everything after
                            // the last space. For "ab cd ef" it finds the space at index 5 and
                            // appends characters 6–7, giving "ef". A name with no space never
                            // enters the copy, so FirstName is left unchanged.
                            if (request.FullName[i].Equals(' '))
                            {
                                for (int j = i + 1; j < request.FullName.Length; j++)
                                {
                                    user.FirstName += request.FullName[j].ToString();
                                }
                                break;
                            }
                        }
                        user.Username = request.Username;
                        user.Email = request.Email;
                        user.FullName = request.FullName;
                        user.PhoneNo = request.PhoneNo;
                        user.Disable = false;
                        // Roles and branches start as empty lists, so the new user has neither
                        // until they are assigned elsewhere.
                        user.Roles = new List<string>();
                        user.Branchs = new List<string>();
                        _userRepository.Add(user);
                    }
                    else
                    {
                        return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
                    }
                    try
                    {
                        // By now the local user is already stored, so an error result here does not
                        // undo the registration.
                        await _ELRONEXAuthenService.RegisterSystemAsync(request.Username);
                    }
                    catch (Exception ex)
                    {
                        log.Fatal(ex);
                        return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
                    }
                    // Success is reported only after both the remote account creation and the
                    // system registration call have completed.
                    return Ok(new Result(true));
                }
                else
                {
                    return Ok(new Result("Tên đăng nhập đã tồn tại"));
                }
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Imports a user who already exists on the remote service. Unlike Register, it needs the
        /// remote lookup to return code 0 and creates nothing remotely.
        /// </summary>
        [HttpPost]
        [Route("Username")]
        [global::Helpers.Authorize("Quản lý user")]
        public async System.Threading.Tasks.Task<ActionResult> AddByUsername([FromBody] UsernameRequest request)
        {
            if (!ModelState.IsValid) return Ok(new Result(ModelState));
            try
            {
                User user_check = _userRepository.GetUserByUserName(request.Username);
                if (user_check != null) return Ok(new Result("Tên đăng nhập đã tồn tại"));
                string privateKey = _settings.Value.PrivateKeyXML;
                var elronexUser = await _ELRONEXAuthenService.GetByUsername(request.Username);
                dynamic rs = elronexUser;
                // Code 1 and every other nonzero code log the remote message and return the same
                // not-found reply. They differ only in which branch handles them.
                if (rs.code == 1)
                {
                    log.Fatal("Username " + request.Username + " Message: " + rs.message);
                    return Ok(new Result("Không tồn tại người sử dụng trên ELRONEX"));
                }
                else if (rs.code != 0)
                {
                    log.Fatal("Username " + request.Username + " Message: " + rs.message);
                    return Ok(new Result("Không tồn tại người sử dụng trên ELRONEX"));
                }
                
                // Both decryptions must succeed before a User is built, so a failure on either one
                // leaves nothing stored.
                string id = "";
                // Id and email come back RSA-encrypted; a decrypt failure is logged and no user
                // is added.
                if (!Utilities.Utilities.RSADecrypt(privateKey, rs.id.ToString(), ref id))
                {
                    log.Fatal("Username : " + request.Username + " Id : " + rs.id);
                    return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
                }
                string email = "";
                if (!Utilities.Utilities.RSADecrypt(privateKey, rs.email.ToString(), ref email))
                {
                    log.Fatal("Username : " + request.Username + " Email : " + rs.email);
                    return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
                }
                // Only username, email, id and empty role/branch lists are set. Full name, first
                // name and phone stay at whatever the User constructor leaves.
                User user = new User();
                user.Username = request.Username;
                user.Email = email;
                user.Id = id;
                user.Branchs = new List<string>();
                user.Roles = new List<string>();
                _userRepository.Add(user);

                // The response includes the stored user object itself, unlike Register, which
                // returns only a success flag.
                return Ok(new Result(true, user));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Overwrites full name, email, phone and HisCode on an existing record. Email uniqueness
        /// is checked only when the email differs from the stored one after trimming.
        /// </summary>
        [HttpPut]
        [Route("{id}")]
        [global::Helpers.Authorize("Quản lý user")]
        public ActionResult Update(string id, [FromBody] UpdateUserRequest request)
        {
            if (!ModelState.IsValid) return Ok(new Result(ModelState));
            try
            {
                User user = _userRepository.GetById(id);
                if (user == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (user.Email != request.Email.Trim())
                {
                    List<User> userCheck = _userRepository.GetUsersByEmail(request.Email);
                    // Any match counts as a conflict, since the user's own record cannot match:
                    // its email was just found to be different.
                    if (userCheck != null && userCheck.Count > 0)
                    {
                        return Ok(new Result("Email đã được sử dụng"));
                    }
                }

                //get first name
                if (!request.FullName.Equals(user.FullName))
                {
                    // FirstName is reset before rescanning, so a new full name without a space
                    // yields an empty FirstName rather than keeping the old one.
                    user.FirstName = "";
                    for (int i = request.FullName.Length - 1; i >= 0; i--)
                    {
                        if (request.FullName[i].Equals(' '))
                        {
                            for (int j = i + 1; j < request.FullName.Length; j++)
                            {
                                user.FirstName += request.FullName[j].ToString();
                            }
                            break;
                        }
                    }
                }

                user.FullName = request.FullName;
                user.Email = request.Email;
                user.PhoneNo = request.PhoneNo;
                user.HisCode = request.HisCode;
                // The repository's returned user is not used. Success is reported regardless of
                // its value, and failures surface only as exceptions.
                User userToReturn = _userRepository.Update(id, user);
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Flips the stored Disable flag. Calling it twice returns the user to the original state,
        /// so the route does not force a particular state.
        /// </summary>
        [HttpGet]
        [Route("Disable/{id}")]
        [global::Helpers.Authorize("Quản lý user")]
        public ActionResult Disable(string id)
        {
            if (!ModelState.IsValid) return Ok(new Result(ModelState));
            try
            {
                User user = _userRepository.GetById(id);
                if (user == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // The toggle is read from the stored record and written back in one Update call,
                // so the outcome depends on the value at read time.
                user.Disable = !user.Disable;
                User userToReturn = _userRepository.Update(id, user);
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
    }
}
