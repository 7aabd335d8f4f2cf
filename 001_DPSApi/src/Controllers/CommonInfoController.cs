/*
 * Exposes two read endpoints: the shared info list sorted by Title, and a freshly generated GUID.
 * Both are restricted by the same Authorize attribute. Any exception is logged at Fatal level and
 * answered with HTTP 200 and the common exception message.
 */
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using static Utilities.ErrorConstants;

namespace DPSApi.Controllers
{
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class CommonInfoController : ControllerBase
    {
        private readonly ICommonInfoRepository _commonInfoRepository;
        private static readonly ILog log = LogManager.GetLogger(typeof(CommonInfoController));

        public CommonInfoController(ICommonInfoRepository commonInfoRepository)
        {
            _commonInfoRepository = commonInfoRepository;
        }

        /// <summary>
        ///     Lấy danh sách thông tin chung
        /// </summary>
        /// <returns></returns>
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpGet]
        public IActionResult GetInfo()
        {
            try
            {
                IEnumerable<CommonInfo> data = _commonInfoRepository.GetAll();
                // ToList materializes the sorted sequence here, so ordering runs before the Result
                // is built. OrderBy is stable, so entries with equal titles keep the repository's
                // order.
                data = data.OrderBy(t => t.Title).ToList();
                return Ok(new Result(true, data));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpGet("uuid")]
        public IActionResult GenUUID()
        {
            try
            {
                // Guid.NewGuid returns a random GUID, and a new value is produced on each call.
                Guid uuid = Guid.NewGuid();

                return Ok(new Result(true, uuid));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }
    }
}
