/*
 * Serves and stores the column layout of each grid type on two levels: an admin-set default list
 * (GridColumn) and each user's own choice (UserGridColumn). When a user's layout is read, their
 * saved columns are filtered against the current default fields. The request is filtered the same
 * way before it is saved, so a user keeps only fields that exist in the default for that type.
 * InitColumn replaces or creates the default list itself, which changes what every user's read
 * returns. Exceptions are logged and reported in an HTTP 200 Result.
 */
using System;
using System.Linq;
using DPSApi.Helper;
using Helpers;
using log4net;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Models;
using Models.Request;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization.Options;
using Repository.IRepository;
using Utilities;

namespace DPSApi.Controllers
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class UserGridController : ControllerBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UserGridController));

        private readonly IUserGridColumnRepository _userGridColumnRepository;
        private readonly IGridColumnRepository _gridColumnRepository;
        private readonly IUserService _userService;
        public UserGridController(IUserGridColumnRepository userGridColumnRepository,
          IGridColumnRepository gridColumnRepository, IUserService userService)
        {
            _userGridColumnRepository = userGridColumnRepository;
            _gridColumnRepository = gridColumnRepository;
            _userService = userService;
        }
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpGet("{type}")]
        public ActionResult GetColumn(Constants.GridType type)
        {
            try
            {
                var userId = _userService.GetUserIdOnline();
                var userGridColumn = _userGridColumnRepository.GetByUserAndType(userId, type);
                var gridColumns = _gridColumnRepository.GetByType(type);
                if (userGridColumn != null)
                {
                    // The default's Field names act as the allow-list, and Where keeps the user's
                    // own order. Example: saved [Name, Age, Code] against default [Code, Name]
                    // returns [Name, Code].
                    var gridColumnFields = gridColumns.Columns.Select(t => t.Field).ToList();
                    var gripColumns = userGridColumn.Columns.Where(t => gridColumnFields.Contains(t.Field)).ToList();
                    return Ok(new Result(true, gripColumns));
                }
                // With no user row, the default columns are returned unfiltered.
                return Ok(new Result(true, gridColumns.Columns));

            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpGet("Default/{type}")]
        public ActionResult GetDefaultColumn(Constants.GridType type)
        {
            try
            {
                var gridColumns = _gridColumnRepository.GetByType(type);
                // This returns the whole GridColumn document, not just its Columns list as
                // GetColumn does.
                return Ok(new Result(true, gridColumns));

            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        [HttpPost]
        public ActionResult SetColumn([FromBody]UserGridColumnRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                var userId = _userService.GetUserIdOnline();
                var userGridColumn = _userGridColumnRepository.GetByUserAndType(userId, request.Type);
                var gridColumns = _gridColumnRepository.GetByType(request.Type);
                var gridColumnFields = gridColumns.Columns.Select(t => t.Field).ToList();
                // Columns whose Field is not in the default for this type are dropped before
                // storing. A request with only unknown fields stores an empty list.
                var gripColumns = request.Columns.Where(t => gridColumnFields.Contains(t.Field)).ToList();
                // There is at most one row per user and type. An existing row has its Columns
                // replaced, and otherwise a new row is added.
                if (userGridColumn != null)
                {
                    userGridColumn.Columns = gripColumns;
                    _userGridColumnRepository.Update(userGridColumn.Id, userGridColumn);
                    return Ok(new Result(true));
                }
                userGridColumn = new UserGridColumn { UserId = userId, Type = request.Type, Columns = gripColumns };
                _userGridColumnRepository.Add(userGridColumn);
                return Ok(new Result(true));

            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        /// <summary>
        /// Admin-only. The request's columns become the default list exactly as sent, with no
        /// filtering.
        /// </summary>
        [Authorize("admin")]
        [HttpPost("init")]
        public ActionResult InitColumn([FromBody]UserGridColumnRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                var gridColumns = _gridColumnRepository.GetByType(request.Type);
                if (gridColumns != null)
                {
                    // Replacing the default leaves users' saved rows as they are. Fields removed
                    // here vanish from those users' reads because of the filter in GetColumn.
                    gridColumns.Columns = request.Columns;
                    _gridColumnRepository.Update(gridColumns.Id, gridColumns);
                    return Ok(new Result(true));
                }
                gridColumns = new GridColumn { Type = request.Type, Columns = request.Columns };
                _gridColumnRepository.Add(gridColumns);
                return Ok(new Result(true));

            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

    }
}
