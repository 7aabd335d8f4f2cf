/*
 * Lets a signed-in user list, read, create, edit and delete their own export templates, grouped by
 * grid type. Each action first reads the current user id from _userService.GetUserIdOnline().
 * Reads and writes then check that id against the stored template's UserId, so another user's
 * template is handled as if it did not exist. Create and edit both look for the name per user and
 * type through GetByUserIdAndName before writing. Exceptions are logged as fatal and returned with
 * HTTP 200, carrying the common exception message, so callers must read the Result rather than the
 * status code.
 */
using DPSApi.Helper;
using MongoDB.Bson.Serialization.Attributes;
using Repository.IRepository;
using Utilities;
using Models;
using Models.Request;
using Helpers;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using log4net;

namespace DPSApi.Controllers
{
    /// <summary>
    /// The listed roles apply to every action of this controller, because no action sets its own
    /// Authorize.
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
    public class UserExportTemplateController : ControllerBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UserExportTemplateController));
        private readonly IUserExportTemplateRepository _userExportTemplateRepository;
        private readonly IUserService _userService;
        public UserExportTemplateController(IUserExportTemplateRepository userExportTemplateRepository, IUserService userService)
        {
            _userExportTemplateRepository = userExportTemplateRepository;
            _userService = userService;
        }
        [HttpGet("Type/{type}")]
        public ActionResult Get(Utilities.Constants.GridType type)
        {
            try
            {
                var userId = _userService.GetUserIdOnline();
                // Only Id and Name of each template are projected into the list. The full Columns
                // of a template come from GetById.
                var query = _userExportTemplateRepository.GetByUserIdAndType(userId, type).Select(t => new IdNamePair<string, string>(t.Id, t.Name)).ToList();
                return base.Ok(new Result(true, query));

            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [HttpGet("{id}")]
        public ActionResult GetById(string id)
        {
            try
            {
                var userId = _userService.GetUserIdOnline();
                var query = _userExportTemplateRepository.GetById(id);
                // A template owned by someone else is blanked to null rather than rejected. The
                // reply is then the same success Result with null data that an unknown id gives.
                if (query != null && query.UserId != userId)
                {
                    query = null;
                }
                return base.Ok(new Result(true, query));

            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [HttpPut("{id}")]
        public ActionResult Save(string id, [FromBody] UserExportTemplateRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                var userId = this._userService.GetUserIdOnline();
                // Name uniqueness is per user and type, and a match with the same id is the
                // template being edited. Example: saving template A as "Daily" when A is already
                // "Daily" goes on, while another template B named "Daily" stops the save.
                var exist = this._userExportTemplateRepository.GetByUserIdAndName(userId, request.Name, request.Type);
                if (exist != null && exist.Id != id)
                {
                    return Ok(new Result("Tên đã tồn tại"));
                }

                // The name check runs before the ownership check. A name clash is therefore
                // reported even when the id is unknown or belongs to another user.
                var template = this._userExportTemplateRepository.GetById(id);
                if (template == null || template.UserId != userId)
                {

                    return Ok(new Result("Mẫu xuất excel không tồn tại"));
                }
                template.Name = request.Name;
                template.Type = request.Type;
                template.Columns = request.Columns;
                // UserId is rewritten with the same value the ownership check just confirmed.
                template.UserId = userId;
                this._userExportTemplateRepository.Update(id, template);
                return Ok(new Result(true, template));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [HttpPost]
        public ActionResult Save([FromBody] UserExportTemplateRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                var userId = this._userService.GetUserIdOnline();
                var exist = this._userExportTemplateRepository.GetByUserIdAndName(userId, request.Name, request.Type);
                if (exist != null)
                {
                    return Ok(new Result("Tên đã tồn tại"));
                }

                // Id is not set here, and the object passed to Add is the one returned in the
                // reply.
                var template = new UserExportTemplate
                {
                    Name = request.Name,
                    Type = request.Type,
                    Columns = request.Columns,
                    UserId = userId
                };
                this._userExportTemplateRepository.Add(template);
                return Ok(new Result(true, template));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [HttpDelete("{id}")]
        public ActionResult Delete(string id)
        {
            try
            {

                var userId = this._userService.GetUserIdOnline();
                var template = this._userExportTemplateRepository.GetById(id);
                // An unknown id and a template owned by another user are both rejected here.
                if (template == null || template.UserId != userId)
                {
                    return Ok(new Result("Mẫu xuất excel không tồn tại"));
                }
                // Delete is given the loaded entity rather than the id, and only after the
                // ownership check.
                this._userExportTemplateRepository.Delete(template);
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
