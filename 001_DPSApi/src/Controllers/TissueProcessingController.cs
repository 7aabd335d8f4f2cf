/*
 * Exposes HTTP endpoints for tissue-processing sessions over batches of cassettes. They start a
 * session from completed cassettes, assign and dismiss cassettes, and start, complete, stop and
 * cancel processing. They also read a session back by cassette or by the current user. Each action
 * checks ids through the cassette, case study, batch and session repositories, then hands the
 * state change to the tissue-processing repository or saves the records itself. A session reaches
 * its batch through CassetteBatchId, and the batch's CassettesIds list ties cassettes to it. Every
 * action answers HTTP 200 with a Result, whether it succeeds or fails.
 */
using DPSApi.Helper;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request.TissueProcessing;
using Models.Response.TissueProcessing;
using Repository.IRepository;
using System;
using System.Linq;
using Utilities;
using static Utilities.Constants;
using static Utilities.ErrorConstants;

namespace DPSApi.Controllers
{
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    [Authorize("Xử lý mẫu")]
    public class TissueProcessingController : ControllerBase
    {
        #region::: CONSTRUCTOR :::::
        private readonly ITissueProcessingRepository _tissueProcessingRepository;

        private readonly ILogService _logService;
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly IUserService _userService;
        private readonly ICassetteBatchRepository _cassetteBatchRepository;
        public TissueProcessingController(ITissueProcessingRepository tissueProcessingRepository, ILogService logService,
                 ICassetteRepository cassetteRepository, IUserService userService, ICaseStudyRepository caseStudyRepository,
                 ICassetteBatchRepository cassetteBatchRepository)
        {
            _tissueProcessingRepository = tissueProcessingRepository;
            _logService = logService;
            _cassetteRepository = cassetteRepository;
            _userService = userService;
            _caseStudyRepository = caseStudyRepository;
            _cassetteBatchRepository = cassetteBatchRepository;
        }
        #endregion

        [HttpPost("StartSession")]
        public ActionResult StartSession([FromBody] StartTissueProcessingSessionRequest request)
        {
            try
            {
                string userId = _userService.GetUserIdOnline();
                string fullname = _userService.GetFullNameOnline();

                StartTissueProcessingSessionResponse response = new StartTissueProcessingSessionResponse();
                // Loads only cassettes whose ids appear in the request. An unknown id leaves fewer
                // matches than requested ids, and so does an id repeated in the request, so the
                // count check below fails.
                var cassettes = _cassetteRepository.GetQueryable().Where(en => request.CassettesIds.Contains(en.Id)).ToList();
                if (cassettes.Count != request.CassettesIds.Count)
                {
                    throw new MDataException("Mã của cassette không hợp lệ");
                }

                // Every selected cassette must already be in CASSETTE_COMPLETE, and the first one
                // that is not is named in the error. For example, with cassettes A and B where B
                // has another status, the error reports B's code.
                var invalidCassette = cassettes.FirstOrDefault(en => en.Status != Constants.CASESTUDY_STATUS.CASSETTE_COMPLETE);
                if (invalidCassette != null)
                {
                    throw new MDataException("Trạng thái của cassette " + invalidCassette.Code + " không hợp lệ");
                }

                // Without IsForce, cassettes already held by a user (CurrentUserId set) stop the
                // start. Their codes come back in ConflictCassetteCode under a success result and
                // no session is created, so the client can resend with IsForce true to go ahead.
                if (!request.IsForce)
                {
                    var conflicts = cassettes.Where(en => en.CurrentUserId != null).ToList();
                    if (conflicts.Count > 0)
                    {
                        response.ConflictCassetteCode = conflicts.Select(en => en.Code).ToList();
                        return Ok(new Result(true, response));
                    }
                }

                // Several cassettes can share one study, so study ids are de-duplicated before
                // lookup. For example, three cassettes from two studies give two ids, and finding
                // fewer than two studies means a cassette points at a missing study.
                var studyIds = cassettes.Select(en => en.StudyId).Distinct().ToList();
                var studies = _caseStudyRepository.GetQueryable().Where(en => studyIds.Contains(en.Id)).Distinct().ToList();
                if (studies.Count != studyIds.Count)
                {
                    throw new MDataException("Không tìm thấy chỉ định của cassette");
                }

                // Mixed pathology techniques are rejected by comparing each study with the first
                // one, so a single study always passes.
                if (studies.Any(en => en.PathologyTechnique != studies.First().PathologyTechnique))
                {
                    throw new MDataException("Phương pháp giải phẫu phải giống nhau");
                }

                // The session is created only after every check above passes, and the repository's
                // response replaces the empty one built earlier.
                response = _tissueProcessingRepository.StartSession(request, userId, fullname);
                return Ok(new Result(true, response));
            }
            catch (MDataException ex)
            {
                // Validation failures raised in the try block are logged and their message is
                // returned in the Result, still with HTTP 200.
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                // Any other exception is logged, but the caller only sees the common exception
                // message.
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("CancelSession")]
        public ActionResult CancelSession([FromBody] CancelTissueProcessingSessionRequest request)
        {
            try
            {
                // Both the session and its batch must exist before the repository cancels. The
                // loaded batch is passed in and also sent back as the response data.
                var session = _tissueProcessingRepository.GetById(request.SessionId);
                if (session == null)
                {
                    throw new MDataException("Không tìm thấy phiên");
                }
                var batch = _cassetteBatchRepository.GetById(session.CassetteBatchId);
                if (batch == null)
                {
                    throw new MDataException("Không tìm thấy lô của phiên");
                }
                string userId = _userService.GetUserIdOnline();
                _tissueProcessingRepository.CancelSession(session, batch, userId);

                return Ok(new Result(true, batch));
            }
            catch (MDataException ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("AssignCassette")]
        public ActionResult AssignCassette([FromBody] AssignTissueProcessingCassetteRequest request)
        {
            try
            {
                string userId = _userService.GetUserIdOnline();
                string fullName = _userService.GetFullNameOnline();

                var session = _tissueProcessingRepository.GetById(request.SessionId);
                if (session == null)
                {
                    throw new MDataException("Không tìm thấy phiên");
                }

                var batch = _cassetteBatchRepository.GetById(session.CassetteBatchId);
                if (batch == null)
                {
                    throw new MDataException("Không tìm thấy lô của phiên");
                }

                // The cassette is first stamped with the current user's id and full name. Its id
                // is then appended to the batch's CassettesIds and the whole batch is saved. The
                // cassette id itself is not looked up here.
                _cassetteRepository.UpdateCurrentUserCassette(new System.Collections.Generic.List<string> { request.CassetteId }, userId, fullName);

                batch.CassettesIds.Add(request.CassetteId);
                _cassetteBatchRepository.Update(batch.Id, batch);

                return Ok(new Result(true));
            }
            catch (MDataException ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("DismissCassette")]
        public ActionResult DismissCassette([FromBody] DismissTissueProcessingCassetteRequest request)
        {
            try
            {
                var session = _tissueProcessingRepository.GetById(request.SessionId);
                if (session == null)
                {
                    throw new MDataException("Không tìm thấy phiên");
                }
                var batch = _cassetteBatchRepository.GetById(session.CassetteBatchId);

                var cassette = _cassetteRepository.GetById(request.CassetteId);
                if (cassette == null)
                {
                    throw new MDataException("Mã của cassette không hợp lệ");
                }
                var study = _caseStudyRepository.GetById(cassette.StudyId);


                if (batch == null)
                {
                    throw new MDataException("Không tìm thấy lô của phiên");
                }

                // What dismissal does depends on the cassette's status. An ASSIGN cassette moves
                // to the next status in the regular flow for its study's technique. A COMPLETE
                // cassette is taken out of the session's batch. Any other status only loses its
                // current user.
                if (cassette.Status == Constants.CASESTUDY_STATUS.CASSETTE_ASSIGN)
                {
                    cassette.Status = PathologyUtilities.GetRegularNextStatus(study.PathologyTechnique, Constants.CASESTUDY_STATUS.CASSETTE_ASSIGN);
                }
                else if (cassette.Status == Constants.CASESTUDY_STATUS.CASSETTE_COMPLETE)
                {
                    batch.CassettesIds.Remove(request.CassetteId);
                    _cassetteBatchRepository.Update(batch.Id, batch);
                }
                // In every branch the holder fields are cleared and the cassette is saved once.
                // With CurrentUserId null, StartSession no longer reports this cassette as a
                // conflict.
                cassette.CurrentUserId = null;
                cassette.CurrentUserFullname = null;
                _cassetteRepository.Update(cassette.Id, cassette);

                return Ok(new Result(true));
            }
            catch (MDataException ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("StartTissueProcessing")]
        public ActionResult StartTissueProcessing([FromBody] StartTissueProcessingRequest request)
        {
            try
            {
                string userId = _userService.GetUserIdOnline();
                string fullName = _userService.GetFullNameOnline();

                // The request goes straight to the repository together with the current user's id
                // and name. Any MDataException it raises reaches the caller through the first
                // catch.
                _tissueProcessingRepository.StartTissueProcessing(request, userId, fullName);

                return Ok(new Result(true));
            }
            catch (MDataException ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("CompleteTissueProcessing")]
        public ActionResult CompleteTissueProcessing([FromBody] CompleteTissueProcessingRequest request)
        {
            try
            {
                var session = _tissueProcessingRepository.GetById(request.SessionId);
                if (session == null)
                {
                    throw new MDataException("Không tìm thấy phiên");
                }
                var batch = _cassetteBatchRepository.GetById(session.CassetteBatchId);
                if (batch == null)
                {
                    throw new MDataException("Không tìm thấy lô của phiên");
                }
                // Session and batch are loaded and checked here so the repository receives both
                // entities rather than ids.
                _tissueProcessingRepository.CompleteTissueProcessing(session, batch);

                return Ok(new Result(true));
            }
            catch (MDataException ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("StopTissueProcessing")]
        public ActionResult StopTissueProcessing([FromBody] StopTissueProcessingRequest request)
        {
            try
            {
                var session = _tissueProcessingRepository.GetById(request.SessionId);
                if (session == null)
                {
                    throw new MDataException("Không tìm thấy phiên");
                }
                // Stopping only marks the session OVER and saves it; the batch and its cassettes
                // are not touched here. An OVER session is no longer found by GetSessionByUser,
                // which looks only for NOT_START.
                session.Status = Constants.SESSION_STATUS.OVER;
                _tissueProcessingRepository.Update(session.Id, session);

                return Ok(new Result(true));
            }
            catch (MDataException ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpGet("GetSession/{cassetteId}")]
        public ActionResult GetSessionByCassetteId(string cassetteId)
        {
            try
            {
                // The cassette is located through the first batch whose CassettesIds contains it,
                // and the session through that batch's id.
                var cassetteBatch = _cassetteBatchRepository.GetQueryable().FirstOrDefault(en => en.CassettesIds.Contains(cassetteId));
                if (cassetteBatch == null)
                {
                    throw new MDataException("Không tìm thấy lô chứa Cassette");
                }

                var session = _tissueProcessingRepository.GetQueryable().FirstOrDefault(s => s.CassetteBatchId == cassetteBatch.Id);

                var cassettes = _cassetteRepository.GetByIds(cassetteBatch.CassettesIds);
                // The response lists every cassette in the batch, not just the one asked for.
                // NumOrder comes from the batch and the other fields from the session.
                GetTissueProcessingSessionResponse response = new GetTissueProcessingSessionResponse
                {
                    SessionId = session.Id,
                    Mode = session.Mode,
                    CreatedDate = session.CreatedDate,
                    NumOrder = cassetteBatch.NumOrder,
                    SessionStatus = session.Status,
                    CountDownSecond = session.CountDownSecond,
                    Cassettes = cassettes
                };
                return Ok(new Result(true, response));
            }
            catch (MDataException ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpGet("GetSessionByUser")]
        public ActionResult GetSessionByUser()
        {
            try
            {
                string userId = _userService.GetUserIdOnline();
                // Only the caller's first session still in NOT_START is considered.
                var session = _tissueProcessingRepository.GetQueryable().FirstOrDefault(s => s.UserId == userId && s.Status == SESSION_STATUS.NOT_START);
                if (session == null)
                {
                    // A user with no open session gets a success result with no data rather than
                    // an error.
                    return Ok(new Result(true));
                }

                var cassetteBatch = _cassetteBatchRepository.GetQueryable().FirstOrDefault(en => en.Id == session.CassetteBatchId);
                if (cassetteBatch == null)
                {
                    throw new MDataException("Không tìm thấy lô chứa Cassette");
                }
                var cassettes = _cassetteRepository.GetByIds(cassetteBatch.CassettesIds);

                // Same response shape as GetSessionByCassetteId, built from this user's session
                // and its batch.
                GetTissueProcessingSessionResponse response = new GetTissueProcessingSessionResponse
                {
                    SessionId = session.Id,
                    Mode = session.Mode,
                    CreatedDate = session.CreatedDate,
                    NumOrder = cassetteBatch.NumOrder,
                    SessionStatus = session.Status,
                    CountDownSecond = session.CountDownSecond,
                    Cassettes = cassettes
                };
                return Ok(new Result(true, response));

            }
            catch (MDataException ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ex.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// One static log4net logger shared by all instances, and every catch block logs at Fatal
        /// level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(TissueProcessingController));
    }
}
