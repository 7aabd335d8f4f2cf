/*
 * Reads and writes the signed-in user's settings: layout, theme and branch; role-based filter and
 * sort choices; a key-image size constraint; and a custom column list. An admin action adds a
 * column definition. Most updates follow one upsert pattern: load the row by user id, create new
 * UserSettings(userId) when none exists, set only the fields that action owns, then call Add or
 * Update. Because the other fields come from the loaded row, one action does not reset another
 * action's values. Failures come back as HTTP 200 Results, either with the common exception
 * message or with IsValid false.
 */
using DPSApi.Helper;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request;
using Models.ItemView;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using Utilities;
using log4net;
using Helpers;
using Newtonsoft.Json;

namespace DPSApi.Controllers
{
    /// <summary>
    /// There is no class-level Authorize, so each action declares its own roles.
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class UserSettingsController : ControllerBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UserSettingsController));
        private readonly IUserSettingsRepository userSettingsRepository;
        private readonly IUserService _userService;
        private readonly IGridFilterRepository _gridFilterRepository;
        private readonly IUserGroupMappingRepository _userGroupMappingRepository;
        private readonly IUserSettingService _userSettingService;
        public UserSettingsController(
            IUserSettingsRepository userSettingsRepository,
          IUserService userService,
            IUserGroupMappingRepository userGroupMappingRepository,
           IGridFilterRepository gridFilterRepository, IUserSettingService userSettingService)
        {
            this.userSettingsRepository = userSettingsRepository;
            this._userService = userService;
            this._userGroupMappingRepository = userGroupMappingRepository;
            this._gridFilterRepository = gridFilterRepository;
            this._userSettingService = userSettingService;
        }

        [HttpGet]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public IActionResult GetSettings()
        {
            string userId = _userService.GetUserIdOnline();
            // The response is built by _userSettingService, while the update actions use the
            // repository directly. This action has no try/catch, so an exception here leaves the
            // controller.
            UserSettingsResponse settings = _userSettingService.GetUserSetting(userId);
            return Ok(new Result(true, settings));
        }

        [HttpPut]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public IActionResult UpdateSettings([FromBody] RequestUpdateSettings request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                // isAdd records whether the row was just created, which picks Add or Update below.
                bool isAdd = false;
                string userId = _userService.GetUserIdOnline();
                var settings = userSettingsRepository.SelectByUserId(userId);
                if (settings == null)
                {
                    settings = new UserSettings(userId);
                    isAdd = true;
                }

                // Only these three fields are written, so filter, sort, key-image and
                // custom-column values stay as stored.
                settings.Layout = request.Layout;
                settings.ThemeType = request.ThemeType;
                settings.BranchId = request.BranchId;
                if (isAdd)
                {
                    userSettingsRepository.Add(settings);
                }
                else
                {
                    userSettingsRepository.Update(settings.Id, settings);
                }
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [HttpPut("FilterAndSort")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public IActionResult UpdateFilterAndSort([FromBody] FilterAndSortRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                bool isAdd = false;
                string userId = _userService.GetUserIdOnline();
                var settings = userSettingsRepository.SelectByUserId(userId);
                if (settings == null)
                {
                    settings = new UserSettings(userId);
                    isAdd = true;
                }
                // Saving filter and sort also sets UseCustomConfig to true. ResetFilterAndSort
                // clears only that flag.
                settings.UseCustomConfig = true;
                settings.RoleFilter1 = request.RoleFilter1;
                settings.RoleFilter2 = request.RoleFilter2;
                settings.RoleSort1 = request.RoleSort1;
                settings.RoleSort2 = request.RoleSort2;
                if (isAdd)
                {
                    // The value from Add or Update is not used here. The reply carries the
                    // settings object itself.
                    var data = userSettingsRepository.Add(settings);

                }
                else
                {
                    var data = userSettingsRepository.Update(settings.Id, settings);
                }

                return Ok(new Result(true, settings));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [HttpGet("ResetFilterAndSort")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public IActionResult ResetFilterAndSort()
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                string userId = _userService.GetUserIdOnline();
                var settings = userSettingsRepository.SelectByUserId(userId);
                // Only the flag is cleared, and the RoleFilter and RoleSort values stay in the
                // row.
                settings.UseCustomConfig = false;
                var data = userSettingsRepository.Update(settings.Id, settings);
                // Unlike UpdateFilterAndSort, the reply's data is what Update returns, not the
                // settings object.
                return Ok(new Result(true, data));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPut("KeyImage")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public IActionResult UpdateKeyImageSettings([FromBody] RequestKeyImageSettings request)
        {
            // Not wrapped in try/catch and does not check ModelState. A user with no settings row
            // gets one added.
            string userId = _userService.GetUserIdOnline();
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            result.Errors = new List<ErrorObject>();
            bool isValid = false;

            var settings = userSettingsRepository.SelectByUserId(userId);
            bool isAdd = settings == null;
            if (isAdd)
            {
                settings = new UserSettings(userId);
            }
            settings.UseKeyImageConstraint = request.useConstraint;
            settings.KeyImageConstraintWidth = request.constraintWidth;
            settings.KeyImageConstraintHeight = request.constraintHeight;
            // JsonData is whatever Add or Update returns, so the reply's shape depends on the
            // repository.
            var data = isAdd ? userSettingsRepository.Add(settings) : userSettingsRepository.Update(settings.Id, settings);
            isValid = true;

            result.JsonData = data;
            result.IsValid = isValid;
            return Ok(result);
        }
        [HttpGet("CustomColumn")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetCustomColumnSetting()
        {
            Result result = new Result();
            ErrorObject error = new ErrorObject();

            string userId = _userService.GetUserIdOnline();
            try
            {
                // A failure only sets IsValid to false, with no error message in the Result.
                result.JsonData = userSettingsRepository.GetUserCustomColumn(userId);
                result.IsValid = true;
            }
            catch (Exception ex)
            {
                result.IsValid = false;
                log.Fatal(ex);
            }
            return Ok(result);
        }
        [HttpPost("CustomColumn")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult UpdateCustomColumnSetting([FromBody] Models.Request.UpdateCustomCoulum update)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool isValid = false;
            string userId = _userService.GetUserIdOnline();
            try
            {
                UserCustomColumn userCustomColumn = new UserCustomColumn();
                userCustomColumn.UserId = userId;

                // Both lists arrive as JSON strings and are parsed here. Each item's IsValid is
                // then set by the list it came from, so any IsValid value inside the JSON is
                // ignored. Example: valid [A, B] and invalid [C] give [A(true), B(true),
                // C(false)], with valid items first.
                List<ColumnItem> columnsValid = JsonConvert.DeserializeObject<List<ColumnItem>>(update.validColumns);
                List<ColumnItem> columnsInValid = JsonConvert.DeserializeObject<List<ColumnItem>>(update.inValidColumns);
                List<ColumnItem> columnsAll = new List<ColumnItem>();
                foreach (var item in columnsValid)
                {
                    item.IsValid = true;
                    columnsAll.Add(item);
                }
                foreach (var item in columnsInValid)
                {
                    item.IsValid = false;
                    columnsAll.Add(item);
                }
                userCustomColumn.Columns = columnsAll;

                // Success needs UpdateCustomColumn to report exactly one affected record. Any
                // other count, or an exception, leaves isValid false.
                var count = userSettingsRepository.UpdateCustomColumn(userCustomColumn);
                if (count == 1)
                {
                    isValid = true;
                }
                else
                {
                    error.ErrorMessage = "Cập nhật không thành công";
                }

            }
            catch (Exception ex)
            {
                log.Fatal(ex);

            }
            result.IsValid = isValid;
            return Ok(result);
        }
        /// <summary>
        /// The leading slash makes this route absolute, so it is /api/Column and not under
        /// api/UserSettings. The action is admin-only.
        /// </summary>
        [HttpPost("/api/Column")]
        [Authorize("admin")]
        public ActionResult AddCoulumn([FromBody] Models.Request.RequestColumn request)
        {
            Result result = new Result();

            Column column = new Column();
            try
            {
                column.Description = request.description;
                column.IsValid = request.isValid;
                column.Name = request.name;
                column.Tooltip = request.tooltip;
                // IsValid is set before AddColumn. If AddColumn throws, the catch sets it back to
                // false.
                result.IsValid = true;
                userSettingsRepository.AddColumn(column);

            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                result.IsValid = false;

            }
            return Ok(result);
        }
    }

}
