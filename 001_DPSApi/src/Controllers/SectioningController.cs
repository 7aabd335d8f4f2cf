/*
 * Runs the sectioning step for a cassette: a user starts sectioning, creates numbered slides,
 * scans slide codes to mark them active or takes them back, prints labels, and finishes.
 * StartSectioning claims the cassette for the current user and sets up SectioningData with two
 * code lists. CreateSlide adds to CassetteSlideCodes and to the cassette's CassetteSlideIds.
 * ActivateSlide and DeactivateSlide edit ActiveCassetteSlideCodes. FinishSectioning keeps only the
 * active slides, deletes the rest, and moves the cassette, its slides and the case study to the
 * next status. CreateSlide, ActivateSlide and DeactivateSlide need StartSectioning to have run
 * first, and every outcome, failures included, goes back as HTTP 200 with a Result.
 */
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.ItemView;
using Models.Request.Sectioning;
using Models.Response;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using DPSApi.Helper;
using Helpers;
using Repository;
using Repository.IRepository;
using Utilities;
using Result = DPSApi.Result;
using static Utilities.ErrorConstants;
using Models.ItemView.CaseStudyItem;
using static Utilities.Utilities;

namespace DPSApi.Controllers
{
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class SectioningController : ControllerBase
    {
        private readonly IUserService _userService;
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ICassetteSlideRepository _cassetteSlideRepository;
        private readonly IFormRepository _formRepository;
        private readonly ICaseStudyRepository _caseStudyRepository; 
        private readonly IPatientRepository _patientRepository;
        private readonly ILogService _logService;
        private readonly IDatabaseContext _context;

        /// <summary>
        /// Static, so one lock is shared by every controller instance in the process. CreateSlide,
        /// ActivateSlide and DeactivateSlide take it around their read-modify-write of a cassette.
        /// StartSectioning and FinishSectioning do not take it.
        /// </summary>
        private static object _locker = new object();

        /// <summary>
        /// Used only in the catch blocks, which log the exception and return the generic EXCEPTION
        /// message.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SectioningController));

        public SectioningController(
            IUserService userService,
            ICassetteRepository cassetteRepository,
            ICassetteSlideRepository cassetteSlideRepository,
            IFormRepository formRepository,
            ICaseStudyRepository caseStudyRepository,
            IPatientRepository patientRepository,
            ILogService logService,
            IDatabaseContext context
        )
        {
            _cassetteRepository = cassetteRepository;
            _userService = userService;
            _cassetteSlideRepository = cassetteSlideRepository;
            _formRepository = formRepository;
            _caseStudyRepository = caseStudyRepository;
            _patientRepository = patientRepository;
            _logService = logService;
            _context = context;
        }

        /// <summary>
        /// Claims a cassette for the calling user and puts the cassette and its case study into the
        /// being-sectioned status. Checks run in order: case study, cassette, cassette status, then
        /// the cassette's current holder. The first check that fails returns its message, and
        /// nothing is saved.
        /// </summary>
        [Authorize("Cắt mảnh lam")]
        [HttpPost("StartSectioning/{csId}/{cassetteId}")]
        public ActionResult StartSectioning(string cassetteId, string csId)
        {
            try
            {
                var userId = _userService.GetUserIdOnline();
                var userFullname = _userService.GetFullNameOnline();

                var csItem = _caseStudyRepository.GetDeletableById(csId);
                if (csItem == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                var cassetteItem = _cassetteRepository.GetById(cassetteId);
                if (cassetteItem == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                // Only a cassette that has been scanned, or is already being sectioned, can start.
                // Any other status gets the "not found, try again" message.
                if (cassetteItem.Status != Constants.CASESTUDY_STATUS.CASSETTE_BEING_SCANNED
                    && cassetteItem.Status != Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED
                    )
                {
                    return Ok(new Result("Không tìm thấy cassette được quét. Vui lòng thử lại sau!"));
                }

                // A null CurrentUserId means the cassette is free. The same user can call this
                // again to resume, but a different user is turned away.
                if (cassetteItem.CurrentUserId != null && cassetteItem.CurrentUserId != userId)
                {
                    return Ok(new Result("Cassette đang được thực hiện bởi người dùng khác"));
                }

                // Starting again on a cassette already being sectioned (a resume) keeps the slides it
                // created and scanned.
                if (cassetteItem.Status != Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED || cassetteItem.SectioningData == null)
                {
                    // A fresh start replaces both code lists. The cassette's CassetteSlideIds and
                    // any existing slide records are left as they are, so CreateSlide keeps
                    // numbering past earlier slides.
                    cassetteItem.SectioningData = new SectioningData
                    {
                        CassetteSlideCodes = new List<string>(),
                        ActiveCassetteSlideCodes = new List<string>(),
                        UserId = userId
                    };
                }
                cassetteItem.Status = Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED;
                cassetteItem.CurrentUserId = userId;
                cassetteItem.CurrentUserFullname = userFullname;

                // The cassette and case study have already been changed in memory, but if the
                // patient is missing the method returns here before either Update runs.
                var patient = _patientRepository.GetById(csItem.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                // Statuses are compared as integers, and the case study's status is only ever
                // raised. A case study already past being-sectioned, perhaps through another
                // cassette, keeps its higher status.
                if (csItem.CsStatus < (int)Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED)
                {
                    csItem.CsStatus = (int)Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED;
                }
                csItem.CurrentUserId = userId;
                csItem.CurrentUserFullname = userFullname;

                // Both documents are written only after every check has passed. The log entry is
                // written after the updates.
                _caseStudyRepository.Update(csId, csItem);
                _cassetteRepository.Update(cassetteItem.Id, cassetteItem);

                _logService.Save(csItem, patient, Constants.LogType.LOG_SECTIONING, "Bắt đầu cắt mảnh lam", csItem.SpecimensCode, Constants.OBJECT_ID_EMPTY);
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Returns the cassette's id and code plus the id, code and status of each slide, in the
        /// order of CassetteSlideIds. A cassette with no slide list returns an empty list.
        /// </summary>
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpGet("GetCassetteSlides/{cassetteId}")]
        public ActionResult GetCassetteSlides(string cassetteId)
        {
            try
            {
                var cassetteItem = _cassetteRepository.GetById(cassetteId);
                var response = new CassetteResponse
                {
                    Id = cassetteId,
                    Code = cassetteItem.Code,
                    CassetteSlides = new List<CassetteSlideResponse>()
                };

                if (cassetteItem.CassetteSlideIds != null)
                {
                    foreach (var CSId in cassetteItem.CassetteSlideIds)
                    {
                        // Each slide is loaded one at a time, so a cassette with n slides makes n
                        // repository calls.
                        var CSItem = _cassetteSlideRepository.GetById(CSId);
                        response.CassetteSlides.Add(new CassetteSlideResponse
                        {
                            Id = CSId,
                            Code = CSItem.Code,
                            Status = CSItem.Status,
                        });
                    }
                }
                return Ok(new Result(true, response));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Creates the next slide for a cassette and returns its new id. The cassette is expected
        /// to have gone through StartSectioning, because the new code is added to SectioningData.
        /// </summary>
        [Authorize("Cắt mảnh lam")]
        [HttpPost("CreateSlide/{cassetteId}")]
        public ActionResult CreateSlide(string cassetteId)
        {
            try
            {
                // Reading, numbering and saving a slide share the lock, so two requests cannot give
                // the same code or write back each other's stale cassette.
                lock (_locker)
                {
                    var cassette = _cassetteRepository.GetById(cassetteId);
                    if (cassette == null)
                    {
                        return Ok(new Result(CommonMessage.NOT_FOUND));
                    }

                    // A cassette that has never had a slide gets an empty id list here, so the Add
                    // further down does not fail.
                    if (cassette.CassetteSlideIds == null)
                    {
                        cassette.CassetteSlideIds = new List<string>();
                    }

                    // The next number follows the highest of the cassette's slides, as slides deleted
                    // at finish leave gaps.
                    int nextSlideNumber = _cassetteSlideRepository.GetQueryable().Where(en => en.CassetteId == cassette.Id).ToList()
                        .Select(en => int.TryParse(en.Code.Substring(en.Code.LastIndexOf('.') + 1), out int index) ? index : 0)
                        .DefaultIfEmpty().Max() + 1;
                    // The number is the largest numeric suffix after the last dot, plus one. For a
                    // cassette coded X whose slides are X.1, X.2 and X.5, the suffixes are 1, 2
                    // and 5, so the new slide is X.6. With no slides, DefaultIfEmpty gives 0, so
                    // the first slide is X.1. A suffix that does not parse counts as 0.
                    var cassetteSlideItem = new CassetteSlide
                    {
                        Id = ObjectId.GenerateNewId().ToString(),
                        CreatedDate = DateTime.Now,
                        ModifiedDate = DateTime.Now,
                        CassetteId = cassette.Id,
                        StudyId = cassette.StudyId,
                        PatientId = cassette.PatientId,
                        PathologyTechnique = cassette.PathologyTechnique,
                        IsDeleted = false,
                        Status = Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED,

                        //cassetteCode.MANG_KINH_X => 1 cassette có nhiều lam kính
                        Code = string.Format("{0}.{1}", cassette.Code, nextSlideNumber),
                    };
                    // This runs before anything is saved. If SectioningData is null because
                    // sectioning was never started, the exception lands in the catch block and
                    // nothing is written.
                    cassette.SectioningData.CassetteSlideCodes.Add(cassetteSlideItem.Code);

                    // The slide is stored first, then its id goes into the cassette's list and the
                    // cassette is saved. All of this happens inside the lock, so concurrent calls
                    // append to the same up-to-date list.
                    _cassetteSlideRepository.Add(cassetteSlideItem);

                    cassette.CassetteSlideIds.Add(cassetteSlideItem.Id);
                    _cassetteRepository.Update(cassette.Id, cassette);

                    return Ok(new Result(true, cassetteSlideItem.Id));
                }
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Builds label data for a case study and its patient, and fills up to ten numbered
        /// slide-label properties with the codes of the requested slides, in request order. If any
        /// requested id is not on the cassette, the whole request is rejected with a message. If
        /// the cassette has no slide list, the response carries no slide labels.
        /// </summary>
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpGet("SlideLabels")]
        public ActionResult GetCassetteSlideLabels(GetCassetteSlideLabelsRequest request)
        {
            try
            {
                //đọc thông tin label
                var cassette = _cassetteRepository.GetById(request.CassetteId);
                if (cassette == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                var casestudy = _caseStudyRepository.GetById(request.CaseStudyId);
                if (casestudy == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                var patient = _patientRepository.GetById(casestudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                var labelItem = new CasestudyLabelResponse(casestudy, patient);

                if (cassette.CassetteSlideIds != null)
                {
                    int numberIndex = 1;
                    foreach (var CSId in request.CassetteSlideIds)
                    {
                        if (cassette.CassetteSlideIds.Contains(CSId))
                        {
                            var CSItem = _cassetteSlideRepository.GetById(CSId);
                            // The property name is the SLIDE_LABEL constant followed by the
                            // 1-based index, and it is set by reflection. CasestudyLabelResponse
                            // needs a property for each index up to 10; if one is missing,
                            // GetProperty returns null and SetValue throws into the catch block.
                            string propertyName = Constants.CommonInfoName.SLIDE_LABEL + numberIndex.ToString();
                            labelItem.GetType().GetProperty(propertyName).SetValue(labelItem, CSItem.Code);
                            // Filling stops after the tenth label, so any ids after the tenth are
                            // neither checked against the cassette nor printed.
                            if (numberIndex == 10)
                            {
                                break;
                            }
                            ++numberIndex;
                        }
                        else
                        {
                            return Ok(new Result("Lam kính không thuộc cassette này"));
                        }
                    }
                }
                return Ok(new Result(true, labelItem));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Builds label data for one slide, with its code in label slot 1 and the case study and
        /// patient taken from csId.
        /// </summary>
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpGet("SlideLabel/{csId}/{cassetteSlideId}")]
        public ActionResult GetCassetteSlideLabel(string cassetteSlideId, string csId)
        {
            try
            {
                var cassetteSlide = _cassetteSlideRepository.GetById(cassetteSlideId);
                if (cassetteSlide == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                var casestudy = _caseStudyRepository.GetById(csId);
                if (casestudy == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                var patient = _patientRepository.GetById(casestudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                var labelItem = new CasestudyLabelResponse(casestudy, patient);
                //set label 
                string propertyName = Constants.CommonInfoName.SLIDE_LABEL + 1.ToString();
                labelItem.GetType().GetProperty(propertyName).SetValue(labelItem, cassetteSlide.Code);
                return Ok(new Result(true, labelItem));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }


        /// <summary>
        /// Marks a scanned slide code as active for a cassette that is being sectioned, and returns
        /// the full active list. The slide must exist and belong to the cassette in the request.
        /// </summary>
        [Authorize("Cắt mảnh lam")]
        [HttpPost("ActivateSlide")]
        public ActionResult ActivateSlide(ActivateSlideRequest request)
        {
            try
            {
                var cassette = _cassetteRepository.GetDeletableById(request.CassetteId);
                if (cassette == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                if (cassette.Status != Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED || cassette.SectioningData == null)
                {
                    return Ok(new Result(CommonMessage.INVALID_INFO));
                }

                var cassetteSlide = _cassetteSlideRepository.GetByCode(request.CassetteSlideCode);
                // The slide is found by its code, and its CassetteId must match the requested
                // cassette. A code from another cassette is reported as not found.
                if (cassetteSlide == null || cassetteSlide.CassetteId != request.CassetteId)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                var caseStudy = _caseStudyRepository.GetDeletableById(cassette.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                // The checks above use a read taken outside the lock. The cassette is read again
                // inside the lock so that concurrent scans do not overwrite each other's
                // additions.
                lock (_locker)
                {
                    cassette = _cassetteRepository.GetDeletableById(request.CassetteId);
                    if (cassette.SectioningData.ActiveCassetteSlideCodes == null)
                    {
                        cassette.SectioningData.ActiveCassetteSlideCodes = new List<string>();
                    }

                    // Scanning the same code twice adds it only once, so the active list holds no
                    // duplicates. The cassette is saved and the scan is logged either way.
                    if (!cassette.SectioningData.ActiveCassetteSlideCodes.Contains(request.CassetteSlideCode))
                    {
                        cassette.SectioningData.ActiveCassetteSlideCodes.Add(request.CassetteSlideCode);
                    }

                    _cassetteRepository.Update(request.CassetteId, cassette);
                }

                //Save log
                _logService.Save(
                    caseStudy.Id,
                    Constants.LogType.LOG_SCAN_SLIDE_BARCODE,
                    "Quét lam kính",
                    request.CassetteSlideCode,
                    Constants.OBJECT_ID_EMPTY);

                // Returns the list from the copy read inside the lock, with this code included.
                return Ok(new Result(true, new { cassette.SectioningData.ActiveCassetteSlideCodes }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }


        /// <summary>
        /// The reverse of ActivateSlide: removes a code from the active list and returns what
        /// remains. Here the slide only has to exist by its code.
        /// </summary>
        [Authorize("Cắt mảnh lam")]
        [HttpPost("DeactivateSlide")]
        public ActionResult DeactivateSlide(ActivateSlideRequest request)
        {
            try
            {
                var cassette = _cassetteRepository.GetDeletableById(request.CassetteId);
                if (cassette == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                if (cassette.Status != Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED || cassette.SectioningData == null)
                {
                    return Ok(new Result(CommonMessage.INVALID_INFO));
                }

                var cassetteSlide = _cassetteSlideRepository.GetByCode(request.CassetteSlideCode);
                if (cassetteSlide == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                var caseStudy = _caseStudyRepository.GetDeletableById(cassette.StudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                // Re-read under the lock for the same reason as in ActivateSlide.
                lock (_locker)
                {
                    cassette = _cassetteRepository.GetDeletableById(request.CassetteId);
                    if (cassette.SectioningData.ActiveCassetteSlideCodes == null)
                    {
                        cassette.SectioningData.ActiveCassetteSlideCodes = new List<string>();
                    }

                    // Removing a code that is not in the list changes nothing, but the cassette is
                    // still saved and the removal is still logged.
                    if (cassette.SectioningData.ActiveCassetteSlideCodes.Contains(request.CassetteSlideCode))
                    {
                        cassette.SectioningData.ActiveCassetteSlideCodes.Remove(request.CassetteSlideCode);
                    }

                    _cassetteRepository.Update(request.CassetteId, cassette);
                }

                //Save log
                _logService.Save(
                    caseStudy.Id,
                    Constants.LogType.LOG_SECTIONING_DESELECT_SLIDE_LABEL,
                    "Hủy lam kính",
                    request.CassetteSlideCode,
                    Constants.OBJECT_ID_EMPTY);

                return Ok(new Result(true, new { cassette.SectioningData.ActiveCassetteSlideCodes }));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Ends sectioning. It needs at least one created slide and at least one active slide.
        /// Slides that were created but never activated are deleted, and the cassette, the
        /// remaining slides and the case study move to the status that follows being-sectioned for
        /// the case study's technique.
        /// </summary>
        [Authorize("Cắt mảnh lam")]
        [HttpPost("FinishSectioning/{cassetteId}")]
        public ActionResult FinishSectioning(string cassetteId)
        {
            Cassette cassette;
            try
            {
                var userId = _userService.GetUserIdOnline();
                var userFullname = _userService.GetFullNameOnline();
                cassette = _cassetteRepository.GetDeletableById(cassetteId);
                if (cassette == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                var casestudy = _caseStudyRepository.GetDeletableById(cassette.StudyId);
                if (casestudy == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                if (cassette.Status != Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED || cassette.SectioningData == null)
                {
                    return Ok(new Result(CommonMessage.INVALID_INFO));
                }

                // Both lists must be non-empty. Creating slides without scanning any of them is
                // not enough to finish.
                if (cassette.SectioningData.CassetteSlideCodes == null
                    || cassette.SectioningData.CassetteSlideCodes.Count == 0
                    || cassette.SectioningData.ActiveCassetteSlideCodes == null
                    || cassette.SectioningData.ActiveCassetteSlideCodes.Count == 0)
                {
                    return Ok(new Result("Chưa thể hoàn thành do chưa thêm lam kính"));
                }

                var patient = _patientRepository.GetById(casestudy.PatientId);
                if (patient == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                // The next status depends on the case study's PathologyTechnique. Both the
                // cassette and its slides are set to it.
                var nextStatus = Utilities.PathologyUtilities.GetRegularNextStatus(casestudy.PathologyTechnique, Constants.CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED);
                cassette.Status = nextStatus;
                cassette.CurrentUserId = userId;
                cassette.CurrentUserFullname = userFullname;
                // As at the start, the case study's status is only raised, never lowered.
                if (casestudy.CsStatus < (int)nextStatus)
                {
                    casestudy.CsStatus = (int)nextStatus;
                }
                casestudy.CurrentUserId = userId;
                casestudy.CurrentUserFullname = userFullname;

                //Xóa những mảnh lam được quét nhưng không sử dụng
                cassette.CassetteSlideIds = _cassetteSlideRepository.GetQueryable()
                    .Where(en => en.CassetteId == cassetteId && cassette.SectioningData.ActiveCassetteSlideCodes.Contains(en.Code))
                    .Select(en => en.Id)
                    .ToList();
                // Keeps only the slides whose codes are active and deletes every other slide
                // record for this cassette. For example, if X.1, X.2 and X.3 were created and X.1
                // and X.3 were scanned, CassetteSlideIds becomes the ids of X.1 and X.3 and X.2 is
                // deleted.
                _context.CassetteSlides.DeleteMany(Builders<CassetteSlide>.Filter.Where(en => en.CassetteId == cassetteId && !cassette.CassetteSlideIds.Contains(en.Id)));

                //Thay đổi status của cassette và lam kính
                _context.CassetteSlides.UpdateMany(
                    Builders<CassetteSlide>.Filter.Eq(en => en.CassetteId, cassetteId),
                    Builders<CassetteSlide>.Update.Set(en => en.Status, nextStatus)
                    );

                // The slide deletions and status changes go straight through the database context.
                // Only after those are the cassette, with its pruned id list, and the case study
                // saved.
                _cassetteRepository.Update(cassetteId, cassette);
                _caseStudyRepository.Update(cassette.StudyId, casestudy);

                _logService.Save(casestudy, patient, Constants.LogType.LOG_FINISH_SECTIONING, "Hoàn thành cắt mảnh lam", casestudy.SpecimensCode, Constants.OBJECT_ID_EMPTY);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }
    }
}
