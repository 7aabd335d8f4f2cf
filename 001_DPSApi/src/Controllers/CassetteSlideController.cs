/*
 * Serves cassette-slide searches and lookups by code. The search takes a page of slides from the
 * slide repository and enriches each one by walking slide to cassette to case study to order type.
 * It runs one batched query per level rather than one per slide, then joins the results in memory.
 * A missing link at any level leaves the matching response fields null instead of failing.
 * Exceptions are logged and returned as an HTTP 200 with a failure Result.
 */
using DPSApi.Helper;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models.ItemView;
using Models.Request.CassetteSlide;
using MongoDB.Driver;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DPSApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Produces("application/json")]
    public class CassetteSlideController : ControllerBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CassetteSlideController));

        private readonly IUserService _userService;
        private readonly ICassetteSlideRepository _cassetteSlideRepository;
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly IOrderTypeRepository _orderTypeRepository;

        public CassetteSlideController(IUserService userService
            , ICassetteSlideRepository cassetteSlideRepository
            , ICassetteRepository cassetteRepository
            , ICaseStudyRepository caseStudyRepository
            , IOrderTypeRepository orderTypeRepository)
        {
            _userService = userService;
            _caseStudyRepository = caseStudyRepository;
            _cassetteRepository = cassetteRepository;
            _cassetteSlideRepository = cassetteSlideRepository;
            _orderTypeRepository = orderTypeRepository;
        }

        [HttpPost("Search")]
        public ActionResult GetListByFilter([FromBody] GetCassetteSlideRequest request)
        {
            try
            {
                var total = 0;
                var data = new List<Models.CassetteSlide>();
                var res = new List<Models.Response.CassetteSlide.CassetteSlideSearchResponse>();
                if (request.isOwnerOrWait)
                {
                    var userId = _userService.GetUserIdOnline();
                    data = _cassetteSlideRepository.GetListByFilter(request, userId, ref total);
                }
                else
                {
                    data = _cassetteSlideRepository.GetListByFilter(request, ref total);
                }

                // An empty page skips the three extra queries; res stays empty while total still
                // carries the repository's count.
                if(data.Count > 0)
                {
                    // Distinct ids keep the Contains list short, and the projection fetches only
                    // the two ids needed to join slides to studies.
                    var cassetteIds = data.Select(en => en.CassetteId).Distinct().ToList();
                    var cassettes = _cassetteRepository.GetQueryable().Where(en=> cassetteIds.Contains(en.Id)).Select(en=> new
                    {
                        cassetteId = en.Id, caseStudyId = en.StudyId
                    }).ToList();

                    var caseStudyIds = cassettes.Select(en => en.caseStudyId).Distinct().ToList();
                    // Only the case-study fields the response uses are projected: the name, order
                    // type id and expected date.
                    var caseStudies = _caseStudyRepository.GetQueryable().Where(en => caseStudyIds.Contains(en.Id)).Select(en => new
                    {
                        id = en.Id, patientName = en.PatientName, orderTypeId = en.OrderTypeId, specimenExpectedDate = en.SpecimenExpectedDate
                    }).ToList();

                    // All order types are loaded, not just the referenced ones, and matched in
                    // memory below.
                    var orderTypes = _orderTypeRepository.GetAllOrderType();
                    
                    // Worked trace: a slide with CassetteId "c1" finds cassette c1 with StudyId
                    // "s1", then study s1 with OrderTypeId "o1", then order type o1's Name and
                    // MarkTypeId. If c1 is not on the page's cassette list, caseStudyId and study
                    // are null and the study-derived fields stay null.
                    foreach (var slide in data)
                    {
                        string caseStudyId = cassettes.FirstOrDefault(en => en.cassetteId == slide.CassetteId)?.caseStudyId;
                        var study = caseStudies.FirstOrDefault(en=> en.id == caseStudyId);
                        var orderType = orderTypes.FirstOrDefault(en => en.Id == study?.orderTypeId);
                        
                        // DefaultMarkTypeId comes from the order type while MarkTypeId is the
                        // slide's own, so a client can show both side by side.
                        var slideResponse = new Models.Response.CassetteSlide.CassetteSlideSearchResponse
                        {
                            Id = slide.Id,
                            Code = slide.Code,
                            PatientName = study?.patientName,
                            OrderTypeName = orderType?.Name,
                            DefaultMarkTypeId = orderType?.MarkTypeId,
                            Status = slide.Status,
                            MarkTypeId = slide.MarkTypeId,
                            SpecimenExpectedDate = study?.specimenExpectedDate,
                        };
                        res.Add(slideResponse);
                    }
                }

                var response = new PageResponse();
                response.Total = total;
                response.Data = res;
                return Ok(new Result(true, response));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpGet("GetByCode")]
        public ActionResult GetListCaseStudyByFilter([FromQuery] string code)
        {
            try
            {
                var slide = _cassetteSlideRepository.GetByCode(code);
                // An unknown code returns HTTP 200 with a failure Result whose Vietnamese message
                // says no cassette has that code.
                if (slide == null)
                {
                    return Ok(new Result($"Không có Cassette có mã {code}"));
                }

                var caseStudy = _caseStudyRepository.GetById(slide.Id);
                // The response is built only from the slide's own fields.
                var response = new Models.Response.CassetteSlideTray.GetCassetteSlideByCodeResponse
                {
                    Id = slide.Id,
                    Code = slide.Code,
                    Status = slide.Status,
                    CurrentUserFullname = slide.CurrentUserFullname
                };

                return Ok(new Result(true, response));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
    }
}
