/*
 * Reads and updates the draft report that belongs to a report id. The class-level Authorize
 * applies to both actions. Neither action catches exceptions, so failures propagate out of the
 * action instead of being wrapped in a Result.
 */
using DPSApi.Helper;
using Helpers;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request;
using Repository.IRepository;
using System;

namespace DPSApi.Controllers
{
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
    public class DraftReportController : ControllerBase
    {
        private readonly IDraftReportRepository _draftReportRepository;
        private readonly IReportLogRepository _reportLogRepository;
        private readonly IUserService _userService;

        public DraftReportController(
            IDraftReportRepository draftReportRepository,
            IReportLogRepository reportLogRepository,
            IUserService userService)
        {
            _draftReportRepository = draftReportRepository;
            _reportLogRepository = reportLogRepository;
            _userService = userService;
        }

        /// <summary>
        ///     Lấy bản nháp báo cáo
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        [HttpGet("{reportId}")]
        public ActionResult GetDraftReport(string reportId)
        {
            // The repository result is returned with success true as it is, even when no draft
            // exists for the id.
            DraftReport draftReport = _draftReportRepository.GetByReportId(reportId);
            return Ok(new Result(true, draftReport));
        }

        /// <summary>
        ///     Cập nhật bản nháp báo cáo
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPut("Report/{reportId}")]
        public ActionResult UpdateDraftReport(
            [FromBody]DraftReportRequest request,
            string reportId)
        {
            // The draft must already exist for this report id. A null result makes the first
            // assignment below throw, and that exception leaves the action unhandled.
            DraftReport draft = _draftReportRepository.GetByReportId(reportId);
            // All five text fields are overwritten from the request, including with null or empty
            // values, so a partial request clears the fields it omits.
            draft.MicrobodyDescribe = request.MicrobodyDescribe;
            draft.Diagnose = request.Diagnose;
            draft.Discuss = request.Discuss;
            draft.Recommendation = request.Recommendation;
            draft.Consultation = request.Consultation;
            // ModifiedDate uses local server time, not UTC.
            draft.ModifiedDate = DateTime.Now;
            // The update is keyed by the draft's own Id rather than the reportId from the route,
            // and the repository's return value is passed back to the client.
            var result = _draftReportRepository.Update(draft.Id, draft);
            return Ok(new Result(true, result));
        }
    }
}
