/*
 * Serves the cassette-slide tray workflow. A scanned slide code is looked up to find its tray, and
 * the response holds the patient name and the study's cassettes with their slides. A slide can be
 * activated by code on behalf of the logged-in user, and a tray's study can be sent out by tray
 * id. Data comes from the injected repositories and from the shared database context, which is
 * queried directly for case studies and trays. Each action logs failures at Fatal level and always
 * answers HTTP 200 with a Result body, including on errors.
 */
using DPSApi.Helper;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request.CassetteSlideTray;
using Models.Response.CassetteSlideTray;
using MongoDB.Driver;
using Repository;
using Repository.IRepository;
using System;
using System.Linq;
using Utilities;
using static Utilities.ErrorConstants;

namespace DPSApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Produces("application/json")]
    public class CassetteSlideTrayController : ControllerBase
    {

        private readonly IUserService _userService;
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ICassetteSlideRepository _cassetteSlideRepository;
        private readonly ICassetteSlideTrayRepository _cassetteSlideTrayRepository;
        private readonly IDatabaseContext _context;
        /// <summary>
        /// A single static logger is shared by every controller instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CassetteSlideTrayController));

        /// <summary>
        /// All dependencies are supplied by the constructor and kept for the controller's lifetime.
        /// </summary>
        public CassetteSlideTrayController(
            IUserService userService,
            ICassetteSlideRepository cassetteSlideRepository,
            ICassetteRepository cassetteRepository,
            ICassetteSlideTrayRepository cassetteSlideTrayRepository,
            IDatabaseContext context)
        {
            _userService = userService;
            _cassetteSlideRepository = cassetteSlideRepository;
            _cassetteRepository = cassetteRepository;
            _cassetteSlideTrayRepository = cassetteSlideTrayRepository;
            _context = context;
        }

        /// <summary>
        ///     Quét barcode cassette slide để đưa vào khay
        /// </summary>
        /// <param name="cassetteSlideCode"></param>
        /// <returns></returns>
        [Authorize("Khớp lam")]
        [HttpGet]
        public ActionResult GetTrayBySlideCode([FromQuery] string cassetteSlideCode)
        {
            try
            {
                // If the repository returns null, reading tray.CaseStudyId below throws, and the
                // general catch turns that into the common exception message.
                var tray = _cassetteSlideTrayRepository.GetTrayBySlideCode(cassetteSlideCode);
                // Only PatientName is projected from the case study whose Id equals the tray's
                // CaseStudyId. FirstOrDefault yields null when no case study matches, which the
                // next check reports as a data error.
                var patientName = _context.CaseStudys.Find(Builders<CaseStudy>.Filter.Eq(c => c.Id, tray.CaseStudyId)).Project(en => en.PatientName).FirstOrDefault();
                if (patientName == null)
                {
                    return Ok(new Result("Lỗi dữ liệu. Không tìm thấy thông tin chỉ định"));
                }
                var response = new CassetteSlideTrayResponse()
                {
                    Id = tray.Id,
                    PatientName = patientName,
                    NumOrder = tray.NumOrder
                };
                // Every cassette of the tray's study is loaded, not just the one holding the
                // scanned slide.
                var filter = Builders<Cassette>.Filter.Eq(c => c.StudyId, tray.CaseStudyId);
                var cassettes = _cassetteRepository.Filter(filter);
                // The status comparison uses the enum's ordering. One cassette past ARRANGED
                // rejects the whole request before any slides are read.
                if (cassettes.Any(en => en.Status > CassetteStatus.ARRANGED))
                {
                    return Ok(new Result("Lỗi dữ liệu. Trạng thái của các cassette không hợp lệ"));
                }
                var cassetteIDs = cassettes.Select(en => en.Id).ToList();
                // When the study has no cassettes the In filter has nothing to match, so no slides
                // come back and the response carries an empty cassette list.
                var filterSlide = Builders<CassetteSlide>.Filter.In(c => c.CassetteId, cassetteIDs);
                var slides = _cassetteSlideRepository.Filter(filterSlide);
                // The same ordering rule applies to slides. A single slide past ARRANGED fails the
                // request.
                if (slides.Any(en => en.Status > CassetteStatus.ARRANGED))
                {
                    return Ok(new Result("Lỗi dữ liệu. Trạng thái của các lam kính không hợp lệ"));
                }
                // Slides are grouped under their cassettes. A cassette entry is created when its
                // first slide is met, so cassettes with no slides are left out and entries follow
                // slide order. For example, slides A1 (c1), B1 (c2), A2 (c1) give [c1: A1, A2] and
                // [c2: B1].
                foreach (var slide in slides)
                {
                    var cassette = response.Cassettes.Where(en => en.Id == slide.CassetteId).FirstOrDefault();
                    if (cassette == null)
                    {
                        var cassetteDB = cassettes.Where(en => en.Id == slide.CassetteId).FirstOrDefault();
                        // A slide whose cassette is not among the loaded cassettes ends the whole
                        // request with an error that names the slide code.
                        if (cassetteDB == null)
                        {
                            return Ok(new Result("Lỗi dữ liệu không tìm thấy thông tin casstte của lam kính" + slide.Code));
                        }
                        cassette = new CassetteResponse()
                        {
                            Id = cassetteDB.Id,
                            Code = cassetteDB.Code
                        };
                        // Slide Ids are converted to strings for the response.
                        cassette.CassetteSlides.Add(new CassetteSlideResponse()
                        {
                            Id = slide.Id.ToString(),
                            Code = slide.Code,
                            Status = slide.Status
                        });
                        response.Cassettes.Add(cassette);
                    }
                    else
                    {
                        cassette.CassetteSlides.Add(new CassetteSlideResponse()
                        {
                            Id = slide.Id.ToString(),
                            Code = slide.Code,
                            Status = slide.Status
                        });
                    }
                }
                return Ok(new Result(true, response));
            }
            catch (MDataException e)
            {
                // An MDataException's own message is sent back to the client, while any other
                // exception is hidden behind the common message.
                log.Fatal(e);
                return Ok(new Result(e.Message));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        ///     Đưa cassette slide vào khay
        /// </summary>
        /// <param name="cassetteSlideCode"></param>
        /// <returns></returns>
        [Authorize("Khớp lam")]
        [HttpPost("ActivateSlideByCode")]
        public ActionResult ActivateSlide([FromBody] SendOutRequest cassetteSlideCode)
        {
            try
            {
                // The user id and full name are read from the user service and passed to the
                // repository together with the code. The request body's Data field carries the
                // slide code.
                var currentUserId = _userService.GetUserIdOnline();
                var currentUserFullname = _userService.GetFullNameOnline();
                var request = new ActivateCassetteSlideRequest()
                {
                    CassetteSlideCode = cassetteSlideCode.Data,
                    currentUserId = currentUserId,
                    currentUserFullname = currentUserFullname
                };
                var CassetteSlide = _cassetteSlideTrayRepository.Activate(request);
                if (CassetteSlide == null)
                {
                    // A null result from Activate gives a failed Result with no message.
                    return Ok(new Result(false));
                }
                return Ok(new Result(true, CassetteSlide));
            }
            catch (MDataException e)
            {
                log.Fatal(e);
                return Ok(new Result(e.Message));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        ///     Chuyển cassette slide sang bác sĩ đọc khớp lam
        /// </summary>
        /// <param name="trayID"></param>
        /// <returns></returns>
        [Authorize("Khớp lam")]
        [HttpPost("SendOutByTrayId")]
        public ActionResult SendOutCassetteSlide([FromBody] SendOutRequest trayID)
        {
            try
            {
                // The tray is read directly through the context, matching its Id to the body's
                // Data value.
                var tray = _context.CassetteSlideTrays.Find(Builders<CassetteSlideTray>.Filter.Eq(t => t.Id, trayID.Data)).FirstOrDefault();

                if (tray == null)
                {
                    return Ok(new Result("Không tìm thấy khay"));
                }

                // Only the tray's CaseStudyId is forwarded, so the send-out works on the whole
                // study rather than on the tray record itself.
                var request = new SendOutCassetteSlideRequest()
                {
                    studyId = tray.CaseStudyId
                };
                _cassetteSlideTrayRepository.SendOutCassetteSlide(request);
                // Success is reported once SendOutCassetteSlide returns without throwing, since
                // its return value is not checked.
                return Ok(new Result(true));
            }
            catch (MDataException e)
            {
                log.Fatal(e);
                return Ok(new Result(e.Message));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }
    }
}
