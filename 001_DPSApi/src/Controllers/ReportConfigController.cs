/*
 * Lets the signed-in user read and set one boolean report setting, kept as one ReportConfig per
 * user id from IUserService.GetUserIdOnline. Both actions create the record when none exists.
 */
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Models;
using Repository.IRepository;
using System;
using Utilities;
using static Utilities.Constants;
using DPSApi.Helper;
using Helpers;

namespace DPSApi.Controllers
{
    [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class ReportConfigController : ControllerBase
    {
        private readonly IReportConfigRepository _reportConfigRepository;
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ReportConfigController));
        private readonly IUserService _userService;
        public ReportConfigController(IReportConfigRepository reportConfigRepository,IUserService userService)
        {
            _reportConfigRepository = reportConfigRepository;
            _userService = userService;
        }

        [HttpGet("{state}")]
        public ActionResult ChangeConfig(int state)
        {
            try
            {
                // Only state 1 turns the setting on; any other value, such as 0, 2 or -1, stores
                // false.
                bool config = false;
                if (state == 1)
                {
                    config = true;
                }
                string userLoginId = _userService.GetUserIdOnline();
                ReportConfig reportConfig = _reportConfigRepository.GetReportConfigByUserId(userLoginId);
                // With no stored config, a new one is added with the requested value. Otherwise
                // the existing record is updated in place by its Id.
                if (reportConfig == null)
                {
                    reportConfig = new ReportConfig(userLoginId, config);
                    reportConfig.UserId = userLoginId;
                    reportConfig.Config = config;
                   _reportConfigRepository.Add(reportConfig);
                }
                else
                {
                    reportConfig.Config = config;
                    var rs = _reportConfigRepository.Update(reportConfig.Id, reportConfig);
                }
               
                return Ok(new Result(true,reportConfig));
            }
            catch (Exception ex)
            {
                // Failures are logged and answered with the generic exception message.
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));

            }
        }
        [HttpGet]
        public ActionResult GetConfig()
        {
            string userLoginId = _userService.GetUserIdOnline(); 
            ReportConfig reportConfig = _reportConfigRepository.GetReportConfigByUserId(userLoginId);
            // A first read persists a default config of true, so later reads and ChangeConfig find
            // an existing record.
            if (reportConfig == null)
            {
                reportConfig = new ReportConfig(userLoginId, true);
                _reportConfigRepository.Add(reportConfig);
            }
            return Ok(new Result(true, reportConfig));
        }
    }
}
