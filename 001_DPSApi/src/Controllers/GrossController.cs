/*
 * Exposes the HTTP endpoints that move one case study through grossing and manage its cassettes.
 * StartGrossing sets the case to DANG_PHAU_TICH with a fresh GrossingData. The other endpoints
 * then add, scan and delete cassettes, attach description and image files, and mark cassettes for
 * decalcification, each by reading the CaseStudy document, changing its GrossingData lists and
 * writing the whole document back. ConfirmGrossing or ConfirmDecalcification sets IsConfirmed,
 * which FinishGrossing needs before it keeps only scanned or decalcification-confirmed cassettes,
 * deletes the rest and advances the case. Every endpoint answers with Ok and a Result, so failures
 * reach the client as Result messages rather than HTTP error codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Common;
using Models.Request.Grossing;
using MongoDB.Bson;
using MongoDB.Driver;
using Repository.IRepository;
using Utilities;
using static Utilities.Constants;
using DPSApi.Helper;
using Helpers;
using Repository;

namespace DPSApi.Controllers
{
    /// <summary>
    /// The [controller] token becomes "Gross", so each action is reached as api/Gross/ followed by
    /// the template in its Http attribute, for example POST api/Gross/StartGrossing.
    /// </summary>
    [Route("api/[controller]")]
    [Produces("application/json")]
    [ApiController]
    public class GrossController : ControllerBase
    {
        /// <summary>
        /// Unexpected exceptions in the try blocks are written here at Fatal level before a generic
        /// EXCEPTION result is returned.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GrossController));
        /// <summary>
        /// Only FinishGrossing uses the raw context, to run bulk DeleteMany and UpdateMany on the
        /// Cassettes collection in place of single-document repository calls.
        /// </summary>
        readonly IDatabaseContext _context;
        private readonly ICaseStudyRepository _casestudyRepository;
        private readonly IPatientRepository _patientRepository;
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ILogService _logService;
        private readonly IUserService _userService;
        private readonly IOrderTypeRepository _orderTypeRepository;
        private readonly IStorageCodeRequestRepository _storageCodeRequestRepository;
        /// <summary>
        /// Holds the "StorageBoxNumber" value that FinishGrossing writes and
        /// CurrentStorageBoxNumber reads, so the last finished case sets the number every later
        /// caller sees.
        /// </summary>
        private readonly ApplicationInstance _applicationInstance;

        /// <summary>
        /// Being static, this one object is shared by every controller instance in the process. The
        /// read, change and write of a case's GrossingData lists happen under it, so two requests
        /// in this process cannot interleave and lose each other's list entries.
        /// </summary>
        static object _locker = new object();

        public GrossController(IDatabaseContext context,
            ICaseStudyRepository caseStudyRepository,
            IPatientRepository patientRepository,
            ICassetteRepository cassetteRepository,
            ILogService logService,
            IUserService userService,
            IOrderTypeRepository orderTypeRepository,
            IStorageCodeRequestRepository storageCodeRequestRepository,
            ApplicationInstance applicationInstance)
        {
            _context = context;
            _casestudyRepository = caseStudyRepository;
            _patientRepository = patientRepository;
            _cassetteRepository = cassetteRepository;
            _logService = logService;
            _userService = userService;
            _orderTypeRepository = orderTypeRepository;
            _storageCodeRequestRepository = storageCodeRequestRepository;
            _applicationInstance = applicationInstance;
        }

        [HttpGet("Cassettes")]
        public ActionResult GetListCassette([FromQuery] string studyId)
        {
            // Filters on StudyId alone and projects each cassette to Id and Code. A study with no
            // cassettes gives an empty list that still has success set to true.
            List<Cassette> cassettes = _cassetteRepository.GetQueryable().Where(en => en.StudyId == studyId).ToList();
            return Ok(new Result(true,
                cassettes.Select(en => new { en.Id, en.Code })));
        }

        [HttpPost("StartGrossing")]
        public ActionResult StartGrossing(AddCassetteRequest request)
        {
            try
            {
                // The signed-in user's id and full name are stamped on the case as its current
                // holder and on GrossingData.UserId as the user who started grossing.
                string userId = _userService.GetUserIdOnline();
                string userFullname = _userService.GetFullNameOnline();

                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // Grossing can only start from PHAU_TICH or continue from DANG_PHAU_TICH. Any
                // other status is refused before anything is written.
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.PHAU_TICH && caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }
                // A repeated start returns the existing GrossingData untouched. This keeps a
                // second call from wiping cassettes and files already recorded, and the caller or
                // status is not checked again.
                if (caseStudy.CsStatus == (int)CASESTUDY_STATUS.DANG_PHAU_TICH)
                {
                    return Ok(new Result(true, caseStudy.GrossingData));
                }

                // The patient is used only for the log entry, but a missing patient still aborts
                // before the case is changed.
                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                // The status change and the new GrossingData are saved together by the Update
                // below. The lists are created empty so later Add calls on them do not meet null.
                caseStudy.CsStatus = (int)CASESTUDY_STATUS.DANG_PHAU_TICH;
                caseStudy.GrossingData = new GrossingData
                {
                    CassetteCodes = new List<string>(),
                    ActiveCassetteCodes = new List<string>(),
                    StartingDate = DateTime.Now,
                    GrossImageFiles = new List<string>(),
                    UserId = userId
                };
                // CurrentUserId and CurrentUserFullname are overwritten by whoever starts, and
                // FinishGrossing overwrites them again with the finishing user.
                caseStudy.CurrentUserId = userId;
                caseStudy.CurrentUserFullname = userFullname;
                _casestudyRepository.Update(request.StudyId, caseStudy);

                _logService.Save(caseStudy, patient, LogType.Gross_DeActivate_Cassette, "Bắt đầu phẫu tích", caseStudy.SpecimensCode, OBJECT_ID_EMPTY);

                // The case is read back after the update so the response carries the stored
                // GrossingData rather than the in-memory copy.
                caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                return Ok(new Result(true, caseStudy.GrossingData));
            }
            catch (Exception ex)
            {
                // The client still gets HTTP 200, with the failure shown only by the Result
                // carrying the EXCEPTION message.
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("ConfirmGrossing")]
        public ActionResult ConfirmGrossing(AddCassetteRequest request)
        {
            // Marks grossing as confirmed once it has a description, at least one image and at
            // least one cassette. Once IsConfirmed is set, AddCassette, AddDescriptionFile,
            // DeleteDescriptionFile and AddImageFile refuse the case, and FinishGrossing requires
            // the flag.
            try
            {
                string userId = _userService.GetUserIdOnline();
                string userFullname = _userService.GetFullNameOnline();

                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // The case must be in DANG_PHAU_TICH with GrossingData present. A case that was
                // never started fails here rather than with a null reference.
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }
                // Confirming twice is harmless: the second call returns the current data with
                // success and writes nothing.
                if (caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(true, caseStudy.GrossingData));
                }

                // A description passes if either the recorded file name or the text is non-blank.
                // For example, text "x" with an empty file name, one image and zero cassettes is
                // refused by the third clause, and adding one cassette lets it through.
                if ((string.IsNullOrWhiteSpace(caseStudy.GrossingData.GrossDescriptionFile) && string.IsNullOrWhiteSpace(caseStudy.GrossingData.GrossDescription))
                    || (caseStudy.GrossingData.GrossImageFiles == null || caseStudy.GrossingData.GrossImageFiles.Count == 0)
                    || (caseStudy.GrossingData.CassetteCodes == null || caseStudy.GrossingData.CassetteCodes.Count == 0))
                {
                    return Ok(new Result("Chưa thể xác nhận do thiếu file ghi âm, file ảnh hoặc chưa thêm cassette"));
                }

                caseStudy.GrossingData.IsConfirmed = true;
                _casestudyRepository.Update(request.StudyId, caseStudy);
                return Ok(new Result(true, caseStudy.GrossingData));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("DisclaimGrossing")]
        public ActionResult DisclaimGrossing(AddCassetteRequest request)
        {
            // Reverses a confirmation so the case can be edited again. When the case is not
            // confirmed, it returns success and writes nothing.
            try
            {
                string userId = _userService.GetUserIdOnline();
                string userFullname = _userService.GetFullNameOnline();

                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }
                if (!caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(true, caseStudy.GrossingData));
                }

                // Scans are reset along with the confirmation, so every cassette must be scanned
                // in again through ActivateCassette. The pending and confirmed decalcification
                // lists are left as they are.
                caseStudy.GrossingData.ActiveCassetteCodes = new List<string>();
                caseStudy.GrossingData.IsConfirmed = false;
                _casestudyRepository.Update(request.StudyId, caseStudy);
                return Ok(new Result(true, caseStudy.GrossingData));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("ChooseDecalcification")]
        public ActionResult ChooseDecalcification(AddCassetteRequest request)
        {
            // Sets the ChoosingDecalcification flag after the same completeness check as
            // ConfirmGrossing. A confirmed case returns success with its data unchanged and
            // without the flag set, and no cassette list is touched here.
            try
            {
                string userId = _userService.GetUserIdOnline();
                string userFullname = _userService.GetFullNameOnline();

                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }
                if (caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(true, caseStudy.GrossingData));
                }

                if ((string.IsNullOrWhiteSpace(caseStudy.GrossingData.GrossDescriptionFile) && string.IsNullOrWhiteSpace(caseStudy.GrossingData.GrossDescription))
                    || (caseStudy.GrossingData.GrossImageFiles == null || caseStudy.GrossingData.GrossImageFiles.Count == 0)
                    || (caseStudy.GrossingData.CassetteCodes == null || caseStudy.GrossingData.CassetteCodes.Count == 0))
                {
                    return Ok(new Result("Chưa thể xác nhận do thiếu file ghi âm, file ảnh hoặc chưa thêm cassette"));
                }

                caseStudy.GrossingData.ChoosingDecalcification = true;
                _casestudyRepository.Update(request.StudyId, caseStudy);
                return Ok(new Result(true, caseStudy.GrossingData));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("DisclaimDecalcification")]
        public ActionResult DisclaimDecalcification(AddCassetteRequest request)
        {
            // Abandons an open decalcification choice. It clears the pending
            // DecalcificationCassetteCodes and the flag, keeps
            // ConfirmedDecalcificationCassetteCodes, and does not look at IsConfirmed.
            try
            {
                string userId = _userService.GetUserIdOnline();
                string userFullname = _userService.GetFullNameOnline();

                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }
                // With no open choice there is nothing to undo, so the data comes back unchanged
                // and nothing is written.
                if (!caseStudy.GrossingData.ChoosingDecalcification)
                {
                    return Ok(new Result(true, caseStudy.GrossingData));
                }

                caseStudy.GrossingData.DecalcificationCassetteCodes = new List<string>();
                caseStudy.GrossingData.ChoosingDecalcification = false;

                _casestudyRepository.Update(request.StudyId, caseStudy);
                return Ok(new Result(true, caseStudy.GrossingData));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("ConfirmDecalcification")]
        public ActionResult ConfirmDecalcification(AddCassetteRequest request)
        {
            // Commits the pending decalcification codes and confirms grossing in the same write,
            // so it can stand in for ConfirmGrossing before FinishGrossing. On an already
            // confirmed case it returns early, and pending codes are then not moved.
            try
            {
                string userId = _userService.GetUserIdOnline();
                string userFullname = _userService.GetFullNameOnline();

                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }
                if (caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(true, caseStudy.GrossingData));
                }

                if ((string.IsNullOrWhiteSpace(caseStudy.GrossingData.GrossDescriptionFile) && string.IsNullOrWhiteSpace(caseStudy.GrossingData.GrossDescription))
                 || (caseStudy.GrossingData.GrossImageFiles == null || caseStudy.GrossingData.GrossImageFiles.Count == 0)
                 || (caseStudy.GrossingData.CassetteCodes == null || caseStudy.GrossingData.CassetteCodes.Count == 0))
                {
                    return Ok(new Result("Chưa thể xác nhận do thiếu file ghi âm, file ảnh hoặc chưa thêm cassette"));
                }

                // Both lists may be null on cases created before these fields were filled, so they
                // are created here before AddRange touches them.
                if (caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes == null)
                {
                    caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes = new List<string>();
                }

                if (caseStudy.GrossingData.DecalcificationCassetteCodes == null)
                {
                    caseStudy.GrossingData.DecalcificationCassetteCodes = new List<string>();
                }

                // Codes are appended, not merged. For example, pending [S.1, S.3] and confirmed
                // [S.2] become confirmed [S.2, S.1, S.3] with pending emptied. A code confirmed
                // twice appears twice, which FinishGrossing's Union later collapses.
                caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes.AddRange(caseStudy.GrossingData.DecalcificationCassetteCodes);

                caseStudy.GrossingData.DecalcificationCassetteCodes = new List<string>();
                caseStudy.GrossingData.ChoosingDecalcification = false;
                caseStudy.GrossingData.IsConfirmed = true;

                _casestudyRepository.Update(request.StudyId, caseStudy);
                return Ok(new Result(true, caseStudy.GrossingData));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("AddCassette")]
        public ActionResult AddCassette(AddCassetteRequest request)
        {
            // Creates the next numbered cassette for a started, unconfirmed case and records its
            // code on the case. The number is one more than the suffix of the last stored cassette
            // of the study.
            try
            {
                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null || caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                // With no earlier cassette for the study, numbering starts at 1.
                int casstteIndex = 1;

                // Only fields that do not depend on other cassettes are set before the lock. The
                // Id comes from ObjectId.GenerateNewId, so it is known before the insert and can
                // be returned.
                Cassette cassette = new Cassette
                {
                    CreatedDate = DateTime.Now,
                    ModifiedDate = DateTime.Now,
                    StudyId = request.StudyId,
                    IsDeleted = false,
                    Id = ObjectId.GenerateNewId().ToString()
                };

                lock (_locker)
                {
                    // The case is read again under the lock, so a code or an active code that
                    // another request just saved is kept when the case is written back.
                    caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                    // All cassettes of the study are loaded, and the last one in the order the
                    // query returns decides the next number.
                    Cassette lastCassette = _cassetteRepository.GetQueryable()
                            .Where(en => en.StudyId == request.StudyId).ToList().LastOrDefault();

                    if (lastCassette != null)
                    {
                        // The one-argument GetCasstteIndex returns 0 for a code with no dot or a
                        // non-numeric suffix. For example, "S9.4" gives 5, while "S9.x" gives 0 +
                        // 1 = 1.
                        casstteIndex = GetCasstteIndex(lastCassette.Code) + 1;
                    }

                    // The code is the specimen code, a dot and the number, for example
                    // SpecimensCode "S9" and index 5 give "S9.5". DeleteCassette and both
                    // GetCasstteIndex overloads parse this form back.
                    cassette.Code = string.Format("{0}.{1}", caseStudy.SpecimensCode, casstteIndex);
                    // Status DANG_PHAU_TICH marks the cassette as still being grossed.
                    // DeleteCassette deletes only cassettes in this status, and FinishGrossing
                    // moves the kept ones on.
                    cassette.Status = CASESTUDY_STATUS.DANG_PHAU_TICH;
                    cassette.PatientId = caseStudy.PatientId;
                    cassette.PatientName = caseStudy.PatientName;
                    cassette.OrderTypeId = caseStudy.OrderTypeId;
                    // Patient and order-type details are copied onto the cassette, so it carries
                    // them without a lookup of the case.
                    cassette.OrderTypeName = _orderTypeRepository.GetName(caseStudy.OrderTypeId);
                    cassette.PathologyTechnique = caseStudy.PathologyTechnique;
                    cassette.SpecimenExpectedDate = caseStudy.SpecimenExpectedDate;
                    // The cassette is inserted before its code is added to CassetteCodes. Both
                    // happen inside the lock, so the next AddCassette sees this cassette when it
                    // computes its number.
                    _cassetteRepository.Add(cassette);

                    if (caseStudy.GrossingData.CassetteCodes == null)
                    {
                        caseStudy.GrossingData.CassetteCodes = new List<string>();
                    }
                    caseStudy.GrossingData.CassetteCodes.Add(cassette.Code);
                    _casestudyRepository.Update(request.StudyId, caseStudy);
                }

                // Logging runs after the lock with the case copy read inside it, and records the
                // new cassette's code.
                _logService.Save(caseStudy, patient, LogType.Gross_Add_Cassette, "Thêm cassette", cassette.Code, OBJECT_ID_EMPTY);

                return Ok(new Result(true, new { cassette.Id, cassette.Code }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Records a scanned cassette as in use by adding its code to ActiveCassetteCodes. The
        /// cassette must exist, belong to this study and not be waiting for decalcification.
        /// IsConfirmed is not checked, so scanning works both before and after confirmation.
        /// </summary>
        [HttpPost("ActivateCassette")]
        public ActionResult ActivateCassette(ActivateCassetteRequest request)
        {
            try
            {
                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                Cassette cassette = _cassetteRepository.GetByCode(request.CassetteCode);
                if (cassette == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // GetByCode finds the cassette by code alone, so comparing StudyId keeps a
                // cassette of another case from being scanned into this one.
                if (cassette.StudyId != request.StudyId)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                // A code in the pending decalcification list cannot be scanned. This check reads
                // the copy loaded before the lock.
                if (caseStudy.GrossingData.DecalcificationCassetteCodes != null && caseStudy.GrossingData.DecalcificationCassetteCodes.Contains(request.CassetteCode))
                {
                    return Ok(new Result("Cassette đang chờ khử calci."));
                }

                lock (_locker)
                {
                    // The copy read earlier served only the checks. The list is changed on a fresh
                    // read so codes written by other requests since then are kept.
                    caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                    if (caseStudy.GrossingData.ActiveCassetteCodes == null)
                    {
                        caseStudy.GrossingData.ActiveCassetteCodes = new List<string>();
                    }

                    // The Contains test makes a repeated scan a no-op for the list, though the
                    // case is still written and a log entry saved.
                    if (!caseStudy.GrossingData.ActiveCassetteCodes.Contains(request.CassetteCode))
                        caseStudy.GrossingData.ActiveCassetteCodes.Add(request.CassetteCode);

                    _casestudyRepository.Update(request.StudyId, caseStudy);
                }

                _logService.Save(caseStudy, patient, LogType.Gross_Activate_Cassette, "Quét cassette", request.CassetteCode, OBJECT_ID_EMPTY);
                return Ok(new Result(true, new { caseStudy.GrossingData.ActiveCassetteCodes }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Removes a code from ActiveCassetteCodes. Only the existence of the cassette is checked,
        /// and a code that is not in the list leaves it unchanged while the case is still written
        /// and logged.
        /// </summary>
        [HttpPost("DeActivateCassette")]
        public ActionResult DeActivateCassette(ActivateCassetteRequest request)
        {
            try
            {
                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                Cassette cassette = _cassetteRepository.GetByCode(request.CassetteCode);
                if (cassette == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                lock (_locker)
                {
                    caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                    if (caseStudy.GrossingData.ActiveCassetteCodes == null)
                    {
                        caseStudy.GrossingData.ActiveCassetteCodes = new List<string>();
                    }

                    if (caseStudy.GrossingData.ActiveCassetteCodes.Contains(request.CassetteCode))
                        caseStudy.GrossingData.ActiveCassetteCodes.Remove(request.CassetteCode);

                    _casestudyRepository.Update(request.StudyId, caseStudy);
                }

                _logService.Save(caseStudy, patient, LogType.Gross_DeActivate_Cassette, "Hủy cassette", request.CassetteCode, OBJECT_ID_EMPTY);
                return Ok(new Result(true, new { caseStudy.GrossingData.ActiveCassetteCodes }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Adds a cassette of this study to the pending DecalcificationCassetteCodes, ignoring a
        /// duplicate. Neither ChoosingDecalcification nor IsConfirmed is checked here, and the code
        /// is not removed from ActiveCassetteCodes.
        /// </summary>
        [HttpPost("AddDecalcificationCassette")]
        public ActionResult AddDecalcificationCassette(ActivateCassetteRequest request)
        {
            try
            {
                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                Cassette cassette = _cassetteRepository.GetByCode(request.CassetteCode);
                if (cassette == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (cassette.StudyId != request.StudyId)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                lock (_locker)
                {
                    caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                    if (caseStudy.GrossingData.DecalcificationCassetteCodes == null)
                    {
                        caseStudy.GrossingData.DecalcificationCassetteCodes = new List<string>();
                    }
                    if (!caseStudy.GrossingData.DecalcificationCassetteCodes.Contains(request.CassetteCode))
                    {
                        caseStudy.GrossingData.DecalcificationCassetteCodes.Add(request.CassetteCode);
                    }

                    _casestudyRepository.Update(request.StudyId, caseStudy);
                }

                _logService.Save(caseStudy, patient, LogType.Gross_Add_Decalc_Cassette, "Chọn cassette khử calci", request.CassetteCode, OBJECT_ID_EMPTY);
                // Both lists are returned because a cassette can now sit in each, and the client
                // shows active and pending-decalcification codes together.
                return Ok(new Result(true, new { caseStudy.GrossingData.ActiveCassetteCodes, caseStudy.GrossingData.DecalcificationCassetteCodes }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Takes a code out of the pending decalcification list, which lets ActivateCassette scan
        /// it again. ConfirmedDecalcificationCassetteCodes is not touched, so a confirmed code
        /// stays confirmed.
        /// </summary>
        [HttpPost("RemoveDecalcificationCassette")]
        public ActionResult RemoveDecalcificationCassette(ActivateCassetteRequest request)
        {
            try
            {
                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                Cassette cassette = _cassetteRepository.GetByCode(request.CassetteCode);
                if (cassette == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                lock (_locker)
                {
                    caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                    if (caseStudy.GrossingData.DecalcificationCassetteCodes == null)
                    {
                        caseStudy.GrossingData.DecalcificationCassetteCodes = new List<string>();
                    }

                    if (caseStudy.GrossingData.DecalcificationCassetteCodes.Contains(request.CassetteCode))
                        caseStudy.GrossingData.DecalcificationCassetteCodes.Remove(request.CassetteCode);

                    _casestudyRepository.Update(request.StudyId, caseStudy);
                }

                _logService.Save(caseStudy, patient, LogType.Gross_Remove_Decalc_Cassette, "Hủy cassette khử calci", request.CassetteCode, OBJECT_ID_EMPTY);
                return Ok(new Result(true, new { caseStudy.GrossingData.ActiveCassetteCodes, caseStudy.GrossingData.DecalcificationCassetteCodes }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Deletes a cassette by code, but only while it is still in DANG_PHAU_TICH and only if it
        /// is the highest-numbered one. For example, with S9.1, S9.2 and S9.3, deleting S9.2 is
        /// refused because S9.3 exists, while deleting S9.3 is allowed.
        /// </summary>
        [HttpDelete("DeleteCassette/{code}")]
        public ActionResult DeleteCassette(string code)
        {
            try
            {
                Cassette cassette = _cassetteRepository.GetByCode(code);
                if (cassette == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                if (cassette.Status != CASESTUDY_STATUS.DANG_PHAU_TICH)
                {
                    return Ok(new Result("Không thể xóa cassette đã xử lý"));
                }

                // A code that does not split into a prefix and a numeric suffix cannot be checked
                // for a successor, so it is rejected as an invalid id.
                if (!GetCasstteIndex(cassette.Code, out int casstteIndex, out string specimenCode))
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_ID));
                }

                // The successor is built in the same format AddCassette uses. For code "S9.3" this
                // looks up "S9.4".
                string nextCasstteCode = string.Format("{0}.{1}", specimenCode, casstteIndex + 1);
                if (_cassetteRepository.GetByCode(nextCasstteCode) != null)
                {
                    return Ok(new Result("Chỉ có thể xóa cassette cuối cùng"));
                }

                // The case is updated through RemoveLastCassetteCode, keyed by study id rather
                // than by this code, so it depends on the check above that only the final cassette
                // is deleted. The return value of Delete does not change the response.
                bool isDeleted = _cassetteRepository.Delete(cassette);
                _casestudyRepository.RemoveLastCassetteCode(cassette.StudyId);
                return Ok(new Result(true));
            }
            catch (Exception)
            {
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("AddDescriptionFile")]
        public ActionResult AddDescriptionFile(AddGrossDescriptionFileRequest request)
        {
            // Stores the grossing description as a recorded file name and text. Both fields are
            // overwritten with whatever the request carries, and either one being non-blank
            // satisfies the completeness checks.
            try
            {
                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null || caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                caseStudy.GrossingData.GrossDescriptionFile = request.GrossDescriptionFile;
                caseStudy.GrossingData.GrossDescription = request.GrossDescription;
                _casestudyRepository.Update(request.StudyId, caseStudy);

                // The log entry carries the description text, not the file name.
                _logService.Save(caseStudy, patient, LogType.Gross_Add_Decription_File, "Thêm file ghi âm mô tả đại thể", caseStudy.GrossingData.GrossDescription, OBJECT_ID_EMPTY);

                return Ok(new Result(true, new { caseStudy.GrossingData.GrossDescriptionFile, caseStudy.GrossingData.GrossDescription }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("DeleteDescriptionFile")]
        public ActionResult DeleteDescriptionFile(AddCassetteRequest request)
        {
            // Clears both description fields to empty strings before confirmation. After this, the
            // completeness checks fail until a new description is added.
            try
            {
                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null || caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                // The old file name is read before clearing, because after the update only this
                // local value can go into the log entry.
                string descriptionFile = caseStudy.GrossingData.GrossDescriptionFile;
                caseStudy.GrossingData.GrossDescriptionFile = "";
                caseStudy.GrossingData.GrossDescription = "";
                _casestudyRepository.Update(request.StudyId, caseStudy);

                _logService.Save(caseStudy, patient, LogType.Gross_Remove_Decription_File, "Xóa file ghi âm mô tả đại thể", descriptionFile, OBJECT_ID_EMPTY);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("AddImageFile")]
        public ActionResult AddImageFile(AddGrossImageFileRequest request)
        {
            // Appends one image file name to GrossImageFiles before confirmation. Duplicates are
            // not filtered, and the list is read and written without the lock.
            try
            {
                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH || caseStudy.GrossingData == null || caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                if (caseStudy.GrossingData.GrossImageFiles == null)
                {
                    caseStudy.GrossingData.GrossImageFiles = new List<string>();
                }
                caseStudy.GrossingData.GrossImageFiles.Add(request.GrossImageFile);

                _casestudyRepository.Update(request.StudyId, caseStudy);
                _logService.Save(caseStudy, patient, LogType.Gross_Add_Image_File, "Thêm file hình ảnh đại thể", request.GrossImageFile, OBJECT_ID_EMPTY);

                return Ok(new Result(true, new { caseStudy.GrossingData.GrossImageFiles }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("FinishGrossing")]
        public ActionResult FinishGrossing(FinishGrossingRequest request)
        {
            // Ends grossing for a confirmed case. It keeps the cassettes that were scanned or
            // confirmed for decalcification, deletes the others, moves each kept cassette and the
            // case to their next statuses, stores the storage details and then saves the case.
            try
            {
                var userId = _userService.GetUserIdOnline();
                var userFullname = _userService.GetFullNameOnline();

                CaseStudy caseStudy = _casestudyRepository.GetDeletableById(request.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // Confirmation is required, either from ConfirmGrossing or from
                // ConfirmDecalcification.
                if (caseStudy.CsStatus != (int)CASESTUDY_STATUS.DANG_PHAU_TICH
                    || caseStudy.GrossingData == null || !caseStudy.GrossingData.IsConfirmed)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.INVALID_INFO));
                }

                // Besides a description, an image and a cassette, at least one cassette must be
                // kept. For example, ActiveCassetteCodes empty with
                // ConfirmedDecalcificationCassetteCodes [S9.2] passes, while both empty is
                // refused.
                if ((string.IsNullOrWhiteSpace(caseStudy.GrossingData.GrossDescriptionFile) && string.IsNullOrWhiteSpace(caseStudy.GrossingData.GrossDescription)) ||
                    (caseStudy.GrossingData.GrossImageFiles == null || caseStudy.GrossingData.GrossImageFiles.Count == 0) ||
                    (caseStudy.GrossingData.CassetteCodes == null || caseStudy.GrossingData.CassetteCodes.Count == 0 ||
                    ((caseStudy.GrossingData.ActiveCassetteCodes == null || caseStudy.GrossingData.ActiveCassetteCodes.Count == 0)
                    && (caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes == null || caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes.Count == 0))))

                {
                    return Ok(new Result("Chưa thể hoàn thành do thiếu file ghi âm, file ảnh hoặc chưa thêm cassette"));
                }

                Patient patient = _patientRepository.GetById(caseStudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                //// Lưu cassette đang sử dụng
                List<Cassette> activeCassettes = _cassetteRepository.GetByCodes((caseStudy.GrossingData.ActiveCassetteCodes ?? new List<string>())
                    .Union(caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes ?? new List<string>()).ToList());
                // Union removes duplicates, so a code in both lists, or twice in the confirmed
                // list, is looked up once. CassetteIds is appended to rather than replaced, so ids
                // already on the case stay and are also spared by the delete below.
                if (caseStudy.CassetteIds == null)
                {
                    caseStudy.CassetteIds = new List<string>();
                }
                // Cassettes found by their codes in ActiveCassetteCodes or in
                // ConfirmedDecalcificationCassetteCodes get their ids kept, so the delete step below
                // spares both.
                caseStudy.CassetteIds.AddRange(activeCassettes.Select(en => en.Id));

                // The storage fields are taken from the request as they are and saved with the
                // case by the Update further down.
                caseStudy.GrossingData.FinishedDate = DateTime.Now;
                caseStudy.GrossingData.InStorage = request.InStorage;
                caseStudy.GrossingData.StorageCode = request.StorageCode;
                caseStudy.GrossingData.StorageBoxNumber = request.StorageBoxNumber;

                // The status after DANG_PHAU_TICH depends on the case's PathologyTechnique. The
                // same value is given below to the scanned cassettes, so they move on with the
                // case.
                CASESTUDY_STATUS nextStatus = PathologyUtilities.GetRegularNextStatus(caseStudy.PathologyTechnique, CASESTUDY_STATUS.DANG_PHAU_TICH);

                caseStudy.CsStatus = (int)nextStatus;
                caseStudy.CurrentUserId = userId;
                caseStudy.CurrentUserFullname = userFullname;

                // Once CassetteIds holds the kept cassettes' ids, this deletes every cassette of
                // the study whose id is not in that list. Cassettes that were added but neither
                // scanned in nor confirmed for decalcification are removed here, so CassetteIds must
                // be filled before this call.
                _context.Cassettes.DeleteMany(Builders<Cassette>.Filter
                    .Where(en => en.StudyId == caseStudy.Id && !caseStudy.CassetteIds.Contains(en.Id)));

                // Scanned cassettes are matched by code, not by study, and take the case's new
                // status.
                if (caseStudy.GrossingData.ActiveCassetteCodes != null && caseStudy.GrossingData.ActiveCassetteCodes.Count > 0)
                {
                    _context.Cassettes.UpdateMany(
                        Builders<Cassette>.Filter.In(en => en.Code, caseStudy.GrossingData.ActiveCassetteCodes),
                        Builders<Cassette>.Update
                        .Set(en => en.Status, nextStatus));
                }
                // This runs after the active-cassette update, so a code in both lists ends with
                // DANG_KHU_CALCI.
                if (caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes != null && caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes.Count > 0)
                {
                    _context.Cassettes.UpdateMany(
                        Builders<Cassette>.Filter.In(en => en.Code, caseStudy.GrossingData.ConfirmedDecalcificationCassetteCodes),
                        Builders<Cassette>.Update
                        .Set(en => en.Status, CASESTUDY_STATUS.DANG_KHU_CALCI));
                }

                // The case is written only after the cassette collection has been changed. An
                // exception before this line leaves those cassette changes in place while the case
                // keeps DANG_PHAU_TICH.
                _casestudyRepository.Update(request.StudyId, caseStudy);
                _logService.Save(caseStudy, patient, LogType.Gross_Finish, "Hoàn thành phẫu tích", caseStudy.SpecimensCode, OBJECT_ID_EMPTY);

                // The storage code is handed on only when it is non-blank.
                if (!string.IsNullOrWhiteSpace(request.StorageCode))
                {
                    _storageCodeRequestRepository.ProcessStorageCode(request.StorageCode);
                }

                // The box number is process-wide rather than per case, so the most recently
                // finished case decides what CurrentStorageBoxNumber reports.
                _applicationInstance.Set("StorageBoxNumber", request.StorageBoxNumber);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }

        }

        [HttpGet("CurrentStorageBoxNumber")]
        public ActionResult CurrentStorageBoxNumber()
        {
            // The stored value is cast to byte?, as a case may be finished without a box number.
            // When nothing has been stored yet, the default is box 1.
            var number = (byte?)_applicationInstance.Get("StorageBoxNumber", (byte)1);
            return Ok(new Result(true, new { number }));
        }

        /// <summary>
        /// Returns the number after the last dot of a cassette code, or 0 for a blank code, a code
        /// with no dot, or a non-numeric suffix. For example, "S9.7" gives 7, "A.B.3" gives 3 and
        /// "S9" gives 0.
        /// </summary>
        private int GetCasstteIndex(string code)
        {
            int casstteIndex = 0;
            if (string.IsNullOrWhiteSpace(code))
            {
                return casstteIndex;
            }
            int lastDotPos = code.LastIndexOf(".");
            if (lastDotPos == -1)
            {
                return casstteIndex;
            }
            // TryParse leaves 0 in the out value when parsing fails, so a bad suffix returns 0
            // without a separate check.
            int.TryParse(code.Substring(lastDotPos + 1), out casstteIndex);
            return casstteIndex;
        }

        /// <summary>
        /// Splits a cassette code at its last dot into the specimen prefix and the numeric index,
        /// returning false on any failure. For example, "A.B.12" gives index 12 and specimenCode
        /// "A.B", while "S9.x" returns false with specimenCode left null.
        /// </summary>
        private bool GetCasstteIndex(string code, out int index, out string specimenCode)
        {
            index = 0;
            specimenCode = null;
            if (string.IsNullOrWhiteSpace(code))
            {
                return false;
            }
            int lastDotPos = code.LastIndexOf(".");
            if (lastDotPos == -1)
            {
                return false;
            }

            if (!int.TryParse(code.Substring(lastDotPos + 1), out index))
            {
                return false;
            }

            specimenCode = code.Substring(0, lastDotPos);
            return true;
        }
    }
}
