/*
 * Exposes two cassette lookups over HTTP: a paged, filtered search and a fetch by code, both
 * handed to the cassette repository. The search picks one of two repository overloads depending on
 * the request flag and gets the total row count back through a ref parameter. Any exception is
 * logged and comes back as an HTTP 200 whose Result carries the common error message, so callers
 * must read the Result, not the status code.
 */
using DPSApi.Helper;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models.ItemView;
using Models.Request.Cassette;
using Repository.IRepository;
using System;
using System.Collections.Generic;

namespace DPSApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Produces("application/json")]
    public class CassetteController : ControllerBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CassetteController));

        private readonly ICassetteRepository _cassetteRepository;
        private readonly IUserService _userService;

        public CassetteController(ICassetteRepository cassetteRepository, IUserService userService)
        {
            _cassetteRepository = cassetteRepository;
            _userService = userService;
        }

        [HttpPost("Search")]
        public ActionResult GetListCaseStudyByFilter([FromBody] GetCassetteRequest request)
        {
            try
            {
                var total = 0;
                var data = new List<Models.Cassette>();
                // When isOwnerOrWait is set, the caller's online user id goes to the user-scoped
                // overload; how it narrows the rows is decided in the repository.
                if (request.isOwnerOrWait)
                {
                    var userId = _userService.GetUserIdOnline();
                    data = _cassetteRepository.GetListByFilter(request, userId, ref total);
                }
                else
                {
                    data = _cassetteRepository.GetListByFilter(request, ref total);
                }

                // Total is the count filled in by the repository through the ref argument, kept
                // separate from the page of rows in Data.
                var response = new PageResponse();
                response.Total = total;
                response.Data = data;

                return Ok(new Result(true, response));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        /// <summary>
        /// Shares its C# name with the POST search but takes a query string, so the two are
        /// overloads told apart by their routes.
        /// </summary>
        [HttpGet("GetByCode")]
        public ActionResult GetListCaseStudyByFilter([FromQuery] string code)
        {
            try
            {
                var data = _cassetteRepository.GetByCode(code);

                return Ok(new Result(true, data));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
    }
}
