/*
 * Serves the single system-wide configuration record over HTTP. GET returns the first stored
 * record, or a new default SystemConfig when none exist, and a second GET exposes one flag from
 * the injected AppSettings. POST looks up that same first record, copies the request fields onto
 * it and saves it. Because of this, repeated posts keep editing one record, and a new record is
 * added only when none is stored yet. Every response, including validation failures and caught
 * exceptions, is wrapped in Result and sent with HTTP status 200.
 */
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request;
using Repository;
using Repository.IRepository;
using System;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Utilities;

namespace DPSApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Produces("application/json")]
    public class SystemConfigController : ControllerBase
    {
        /// <summary>
        /// Only the first record this repository returns is ever read or written by this
        /// controller.
        /// </summary>
        private readonly ISystemConfigRepository _systemConfigRepository;
        /// <summary>
        /// Static logger shared by all instances of the controller; it is used only for exceptions
        /// caught in Update.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SystemConfigController));
        private AppSettings _appSettings;
        public SystemConfigController(ISystemConfigRepository systemConfigRepository, IOptions<AppSettings> appSettings)
        {
            _systemConfigRepository = systemConfigRepository;
            // The options Value is read once here, so GetAppSettings answers from this snapshot
            // for the life of the controller instance.
            _appSettings = appSettings.Value;
        }

        [HttpGet]
        public ActionResult GetConfig()
        {
            var configs = _systemConfigRepository.GetAll();
            var config = new SystemConfig();
            // A null or empty result leaves the new default SystemConfig in place; GET returns it
            // without saving it.
            if (configs !=null && configs.Count() > 0)
            {
                // When several records exist, the repository's ordering decides which one First
                // picks, and the others are ignored by both endpoints.
                config = configs.First();
            }

            return Ok(new Result(true, config));
        }

        [HttpGet("AppSettings")]
        public ActionResult GetAppSettings()
        {
            // The anonymous object limits the response to this single setting rather than the
            // whole AppSettings.
            return Ok(new Result(true, new { allowOldCasestudyInNewDPS = _appSettings.AllowOldCasestudyInNewDPS }));
        }

        [HttpPost]
        [Authorize("Cấu hình hệ thống")]
        public ActionResult Update([FromBody] SystemConfigRequest request)
        {
            // Validation errors come back inside Result with status 200, so callers must check the
            // Result rather than the HTTP status.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var configs = _systemConfigRepository.GetAll();
                var config = new SystemConfig();
                if (configs != null && configs.Count() > 0)
                {
                    config = configs.First();
                }
                
                // Each listed field is overwritten with the request value, even a null or default
                // one; fields of SystemConfig not listed here keep their stored values.
                config.LabelingMode = request.LabelingMode;
                config.SupportLabelingModule = request.SupportLabelingModule;
                config.UseExtendReportFields = request.UseExtendReportFields;
                config.OnlyPrintWithApproved = request.OnlyPrintWithApproved;
                config.OnlyPrintWithInterpreted = request.OnlyPrintWithInterpreted;

                config.AddImage = request.AddImage;
                config.ImageName = request.ImageName;
                config.GenLinkShare = request.GenLinkShare;
                config.TimeShare = request.TimeShare;

                config.IsConnectHis = request.IsConnectHis;
                config.IsSendShareLinkToHis = request.IsSendShareLinkToHis;
                config.IsSendFileResultLinkToHis = request.IsSendFileResultLinkToHis;
                config.IsUpdateServiceStateToHis = request.IsUpdateServiceStateToHis;
                config.UrlSendResultToHis = request.UrlSendResultToHis;
                config.UrlUpdateServiceStateToHis = request.UrlUpdateServiceStateToHis;

                config.GrossingBoxStorageNumber = request.GrossingBoxStorageNumber;
                config.GrossingCameraTimer = request.GrossingCameraTimer;
                config.GrossingCameraTimerSound = request.GrossingCameraTimerSound;

                // A null or empty Id means config is the default object created above, so it is
                // added. For example, with an empty store the first POST calls Add, and the next
                // POST finds that record and calls Update.
                if (config.Id != null && config.Id != Constants.OBJECT_ID_EMPTY)
                {
                    _systemConfigRepository.Update(config.Id, config);
                }
                else
                {
                    _systemConfigRepository.Add(config);
                }

                return Ok(new Result(true, config));
            }
            catch (Exception ex)
            {
                // The exception is logged at Fatal level and swallowed, so control falls through
                // to the generic error result.
                log.Fatal(ex);
            }

            // Reached only after an exception has been caught.
            return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
        }

    }
}
