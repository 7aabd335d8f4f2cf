/*
 * Shares a case study through a token link. Authorized users create a link with one of a fixed set
 * of lifetimes, can choose to hide patient identity, can list a case study's links, and can revoke
 * one by setting its State to 99. SharedCasestudy and CheckValid carry no Authorize attribute and
 * work from the token alone. Whether a link is usable is decided by the repository's
 * CheckValidSharedLink. A link is created with State 1, a start time, and an expiry time.
 */
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request;
using Models.Response;
using Repository.IRepository;
using System;
using Utilities;
using DPSApi.Helper;
using Result = DPSApi.Result;
using Helpers;
using System.Collections.Generic;
using Models.ItemView;

namespace DPSApi.Controllers
{
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class SharedCasestudyController : ControllerBase
    {

        private readonly ISharedCasestudyRepository _sharedCasestudyRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly ILogService _logService;
        private readonly IUserService _userService;
        private static readonly ILog log = LogManager.GetLogger(typeof(SharedCasestudyController));
        public SharedCasestudyController(ISharedCasestudyRepository sharedCasestudyRepository,
            ICaseStudyRepository caseStudyRepository,
            ILogService logService,
            IUserService userService)
        {
            _sharedCasestudyRepository = sharedCasestudyRepository;
            _caseStudyRepository = caseStudyRepository;
            _logService = logService;
            _userService = userService;
        }

        /// <summary>
        /// Returns the full case study behind a token when the link is valid. An unknown token and
        /// an invalid link give the same "link unavailable" message, so the response does not show
        /// which one happened.
        /// </summary>
        [HttpGet("{token}")]
        public ActionResult SharedCasestudy(string token)
        {
            try
            {
                var sharedCasestudy = _sharedCasestudyRepository.GetByToken(token);
                if (sharedCasestudy != null)
                {
                    var sharedCasestudyId = sharedCasestudy.Id;
                    bool isValid = _sharedCasestudyRepository.CheckValidSharedLink(sharedCasestudyId);
                    if (isValid)
                    {
                        var caseStudyId = sharedCasestudy.CasestudyId;
                        CaseStudyInfoItem result = new CaseStudyInfoItem();
                        result = _caseStudyRepository.GetFullByID(caseStudyId, true);
                        // Only when HideInfo is true are the ID number, name and patient code
                        // masked by the HideInfo helper and PatientId replaced by the empty
                        // object-id constant. The rest of the case study is returned unchanged.
                        if (sharedCasestudy.HideInfo == true)
                        {
                            result.CMND = Utilities.Utilities.HideInfo(result.CMND);
                            result.PatientId = Constants.OBJECT_ID_EMPTY;
                            result.PatientsName = Utilities.Utilities.HideInfo(result.PatientsName);
                            result.PatientCode = Utilities.Utilities.HideInfo(result.PatientCode);
                        }
                        return Ok(new Result(true, result));
                    }
                    else
                    {
                        return Ok(new Result("Link không khả dụng"));
                    }
                }
                else
                {
                    return Ok(new Result("Link không khả dụng"));
                }
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Lists the share records of one case study as the repository returns them.
        /// </summary>
        [global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpGet("CaseStudy/{casestudyId}")]
        public ActionResult GetListSharedCasestudy(string casestudyId)
        {
            try
            {
                var response = _sharedCasestudyRepository.GetListSCByCSID(casestudyId);
                return Ok(new Result(true, response));
            }
            catch(Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Creates a share link for an existing case study and returns its id and link. Model
        /// validation runs before the try block, and a Time outside the allowed set is rejected.
        /// </summary>
        [global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpPost]
        public ActionResult AddSharedCasestudy([FromBody] SharedCasestudyRequest request)
        {
            if (!ModelState.IsValid)
                return Ok(new Result(ModelState));
            try
            {
                var caseStudyId = request.CasestudyId;
                var caseStudy = _caseStudyRepository.GetById(caseStudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if(ValidTime(request.Time))
                {
                    var sharedCasestudy = new SharedCasestudy();
                    sharedCasestudy.UserId = _userService.GetUserIdOnline();
                    sharedCasestudy.CasestudyId = request.CasestudyId;
                    sharedCasestudy.StartTime = DateTime.Now;
                    sharedCasestudy.HideInfo = request.HideInfo;
                    sharedCasestudy.State = 1;

                    // A Time of -1 means the link never expires, so the expiry is set to
                    // DateTime.MaxValue. Otherwise Time is in hours: a value of 24 at 10:00 gives
                    // an expiry at 10:00 the next day.
                    if (request.Time == -1)
                    {
                        sharedCasestudy.ExpiredTime = DateTime.MaxValue;
                    }
                    else
                    {
                        sharedCasestudy.ExpiredTime = sharedCasestudy.StartTime.AddHours(request.Time);
                    }

                    // The id and ShareLink are read from the object the repository returns.
                    var sharedcs = _sharedCasestudyRepository.AddSharedCasestudy(sharedCasestudy);
                    _logService.Save(caseStudy.Id, Constants.LogType.LOG_SHARED_CASESTUDY, "Chia sẻ ca khám", "", sharedCasestudy.Id);
                    return Ok(new Result(true, new
                    { 
                        Id = sharedcs.Id, 
                        Link = sharedcs.ShareLink
                    }));
                }
                else
                {
                    return Ok(new Result("Tham số không hợp lệ"));
                }
            }
            catch(Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Revokes a link by setting its State to 99 and logging against its case study. The link's
        /// validity is not checked first, so an expired link can still be revoked. The result is
        /// wrapped in ApiResponse, unlike most endpoints here, and an unknown token gives IsValid
        /// false with an error message.
        /// </summary>
        [global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpDelete("{token}")]
        public ActionResult DisposeSharedCasestudy(string token)
        {
            try
            {
                var response = new Result();
                var error = new ErrorObject();
                var isDisposed = false;
                var sharedcs = _sharedCasestudyRepository.GetByToken(token);
                if (sharedcs != null)
                {
                    sharedcs.State = 99;
                    _sharedCasestudyRepository.Update(sharedcs.Id, sharedcs);
                    _logService.Save(sharedcs.CasestudyId, Constants.LogType.LOG_SHARED_CASESTUDY, "Hủy chia sẻ ca khám", "", sharedcs.Id);
                    isDisposed = true;
                }
                else
                {
                    error.ErrorMessage = "Ca khám được chia sẻ hết hiệu lực";
                    response.Errors.Add(error);
                }
                response.IsValid = isDisposed;
                return Ok(new ApiResponse<Result>(response));
            }
            catch(Exception ex)
            {
                log.Fatal(ex);                 
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Reports only whether a token's link is valid, as IsValid inside ApiResponse, and never
        /// returns case data. It has no try/catch, so a repository exception is not turned into the
        /// EXCEPTION message.
        /// </summary>
        [HttpGet("Check/{token}")]
        public ActionResult CheckValid(string token)
        {
            var response = new Result();
            var error = new ErrorObject();
            bool isLinkValid = false;
            var sharedCasestudy = _sharedCasestudyRepository.GetByToken(token);
            if (sharedCasestudy != null)
            {
                var sharedCasestudyId = sharedCasestudy.Id;
                bool isValid = _sharedCasestudyRepository.CheckValidSharedLink(sharedCasestudyId);
                if (isValid)
                {
                    isLinkValid = true;
                }
            }
            response.IsValid = isLinkValid;
            return Ok(new ApiResponse<Result>(response));
        }

        /// <summary>
        /// Accepts only the listed lifetimes, in hours, plus -1 for no expiry. For example, 12 or 0
        /// is rejected.
        /// </summary>
        private bool ValidTime(int time)
        {
            //4h 8h 1 day 2 days 3 days 1 week 2 weeks 3 weeks 30 days, -1 = no expiry
            List<int> list = new List<int>{4, 8, 24, 48, 72, 168, 336, 504, 720, -1};
            if(list.Contains(time))
                return true;
            return false;
        }
    }
}
