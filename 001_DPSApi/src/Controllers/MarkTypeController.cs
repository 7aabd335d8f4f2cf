/*
 * Manages mark types through list, create, update, hard-delete and search endpoints backed by
 * IMarkTypeRepository. Create and update validate in the same order: model state first, then a
 * duplicate check on the trimmed name via GetByNameAndId, then a duplicate check on Code via
 * GetExist. Only after these pass are the request fields copied and saved. The actions have no
 * exception handling, so repository errors are not turned into a Result here.
 */
using System;
using System.Linq;
using DPSApi.Helper;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.ItemView;
using Models.Request;
using Repository.IRepository;
using Utilities;

namespace DPSApi.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class MarkTypeController : ControllerBase
    {
        private readonly IMarkTypeRepository _markTypeRepository;

        public MarkTypeController(IMarkTypeRepository markTypeRepository)
        {
            _markTypeRepository = markTypeRepository;
        }

        [HttpGet]
        [Authorize("Quản lý phương pháp nhuộm,Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetAllMarkType()
        {
            var markTypes = _markTypeRepository.GetAll();
            return Ok(new Result(true, markTypes));
        }

        [HttpPost]
        [Authorize("Quản lý phương pháp nhuộm")]
        public ActionResult AddMarkType([FromBody] MarkTypeRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            // The name is trimmed before the lookup, so "Name" and " Name " count as the same
            // name, and the trimmed value is what gets stored.
            request.Name = request.Name.Trim();
            // The create path passes Constants.OBJECT_ID_EMPTY as the id, while the update path
            // passes the edited record's id. The repository decides how that id affects the match.
            var nameExist = _markTypeRepository.GetByNameAndId(Constants.OBJECT_ID_EMPTY, request.Name);
            if (nameExist != null)
            {
                return Ok(new Result("Tên đã bị trùng"));
            }

            // Code is compared exactly as sent, without trimming.
            var codeExist = _markTypeRepository.GetExist("Code", request.Code);
            if (codeExist != null)
            {
                return Ok(new Result("Mã đã bị trùng"));
            }

            var markType = new MarkType();
            markType.Name = request.Name;
            markType.Code = request.Code;
            markType.Describe = request.Describe.Trim();

            var model = _markTypeRepository.Add(markType);
            return Ok(new Result(true, model));
        }

        [HttpPut("{markTypeId}")]
        [Authorize("Quản lý phương pháp nhuộm")]
        public ActionResult UpdateMarkType(string markTypeId, [FromBody] MarkTypeRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            var markType = _markTypeRepository.GetById(markTypeId);
            if (markType == null)
            {
                return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
            }

            request.Name = request.Name.Trim();
            var nameExist = _markTypeRepository.GetByNameAndId(markTypeId, request.Name);
            if (nameExist != null)
            {
                return Ok(new Result("Tên đã bị trùng"));
            }

            var codeExist = _markTypeRepository.GetExist("Code", request.Code);
            // A code match on the same record is allowed, so an update that keeps its code
            // succeeds.
            if (codeExist != null && codeExist.Id != markType.Id)
            {
                return Ok(new Result("Mã đã bị trùng"));
            }

            markType.Name = request.Name;
            markType.Code = request.Code;
            markType.Describe = request.Describe.Trim();

            // The response carries the value returned by Update rather than the local entity.
            var model = _markTypeRepository.Update(markTypeId, markType);
            return Ok(new Result(true, model));
        }

        [HttpDelete("{markTypeId}")]
        [Authorize("Quản lý phương pháp nhuộm")]
        public ActionResult DeleteMarkType(string markTypeId)
        {
            var markType = _markTypeRepository.GetById(markTypeId);
            if (markType == null)
            {
                return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
            }

            // Unlike labels, mark types are removed through Delete instead of being flagged with
            // IsDeleted.
            _markTypeRepository.Delete(markType);

            return Ok(new Result(true));
        }

        [HttpPost("Search")]
        [Authorize("Quản lý phương pháp nhuộm")]
        public ActionResult Search([FromBody] SearchAndSortRequest request)
        {
            var totalRecord = 0;
            // Paging works as in the other Search actions: totalRecord is filled by reference and
            // paired with the page in PageResponse.
            var markTypes = _markTypeRepository.SearchByName(request.Keyword, request.Take, request.Skip, ref totalRecord, request.SortField, request.SortDir);

            return Ok(new Result(true, new PageResponse(totalRecord, markTypes)));
        }
    }
}
