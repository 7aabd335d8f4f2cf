/*
 * Serves read-only log queries: report logs by report id, case-study logs and annotation logs by
 * their ids, and a paged log search limited to admins. The three GET actions pass the route id
 * straight to a repository and wrap the resulting list in a Result. Only GetLog validates its body
 * and catches exceptions, logging them at Fatal level and returning the shared exception message
 * in an HTTP 200 response.
 */
using System;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request;
using Repository.IRepository;
using Utilities;

namespace DPSApi.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class LogController : ControllerBase
    {
        private readonly IReportLogRepository _reportLogRepository;
        private readonly ILogRepository _logRepository;

        private readonly log4net.ILog log = LogManager.GetLogger(typeof(LogController));

        public LogController(IReportLogRepository reportRepository, ILogRepository logRepository)
        {
            _reportLogRepository = reportRepository;
            _logRepository = logRepository;
        }

        [HttpGet("Report/{reportId}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên,admin")]
        public ActionResult GetAllReportLog(string reportId)
        {
            // The report id is not checked for existence, so an unknown id simply yields whatever
            // the repository returns.
            var reports = _reportLogRepository.GetByReportId(reportId);
            return Ok(new Result(true, reports));
        }

        [HttpGet("Casestudy/{casestudyId}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên,admin")]
        public ActionResult GetAllCasestudyLog(string casestudyId)
        {
            var casestudys = _logRepository.GetCasestudyLogByCasestudyId(casestudyId);
            return Ok(new Result(true, casestudys));
        }

        [HttpGet("Annotation/{slideId}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên,admin")]
        public ActionResult GetAllAnnotationLog(string slideId)
        {
            var annotations = _logRepository.GetAnnotationLogBySlideId(slideId);
            return Ok(new Result(true, annotations));
        }

        [HttpPost]
        [Authorize("admin")]
        public ActionResult GetLog([FromBody] LogRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var totalRecord = 0;
                // The whole LogRequest goes to the repository, which reports the total match count
                // through totalRecord for paging.
                var logs = _logRepository.GetAdminLog(request, ref totalRecord);

                return Ok(new Result(true, new Models.ItemView.PageResponse(totalRecord, logs)));
            }
            catch(Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
    }
}
