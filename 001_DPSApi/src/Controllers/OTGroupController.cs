/*
 * Exposes HTTP endpoints to search, list, create, update and delete OTGroup records, and keeps a
 * mirror ObservationType with the same Id in step with each group. Create, Update and
 * MigrateOTGroup write the group first. They then add or update the matching ObservationType,
 * marked IsOTGroup with DataType OT_TYPE, copying the group's Name into Name and its Code into
 * CodeOT. Delete removes both records. Validation failures, duplicates, missing records and caught
 * exceptions are all answered with HTTP 200 and a Result wrapper, so callers must read the Result
 * rather than the status code.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MongoDB.Bson;
using Newtonsoft.Json;
using Repository;
using Repository.IRepository;
using DPSApi.Helper;
using Models;
using Models.Request;
using Utilities;
using Models.ItemView;
using static Utilities.Constants;
using static Utilities.ErrorConstants;
using Helpers;

namespace DPSApi.Controllers
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class OTGroupController : ControllerBase
    {
        #region ctor
        /// <summary>
        /// Group records; the observation type repository below holds the mirror entries, which
        /// share each group's Id.
        /// </summary>
        private readonly IOTGroupRepository _oTGroupRepository;
        private readonly IObservationTypeRepository _observationTypeRepository;
        /// <summary>
        /// Supplies the current user's id and full name, stamped as creator on newly created mirror
        /// entries.
        /// </summary>
        private readonly IUserService _userService;

        public OTGroupController(
            IOTGroupRepository oTGroupRepository,
            IUserService userService,
            IObservationTypeRepository observationTypeRepository)
        {
            _oTGroupRepository = oTGroupRepository;
            _userService = userService;
            _observationTypeRepository = observationTypeRepository;
        }
        #endregion
        #region Search
        [HttpPost("Search")]
        [Authorize("Quản lý danh mục")]
        public ActionResult Search([FromBody] GeneralSearchRequest request)
        {
            // SearchByName fills totalRow through its out parameter, and PageResponse returns it
            // beside the page. Take and Skip pass through unchanged.
            var totalRow = 0;
            var list = _oTGroupRepository.SearchByName(request.Keyword, request.Take, request.Skip, out totalRow);
            return Ok(new Result(true, new PageResponse(totalRow, list)));
        }
        #endregion
        #region GetAll
        [HttpGet]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetAll()
        {
            // Unlike the write endpoints, this has no try/catch, so a repository exception here
            // does not become a Result.
            var list = _oTGroupRepository.GetAll();
            return Ok(new Result(true, list));
        }
        #endregion

        #region Create
        [HttpPost]
        [Authorize("Quản lý danh mục")]
        public ActionResult Add([FromBody] OTGroupRequest request)
        {
            // Model validation errors are returned inside a Result with status 200, not as a 400.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                // Name is trimmed before the duplicate check and stored trimmed, so "Gram " is
                // checked and saved as "Gram". Code is compared and stored as sent.
                request.Name = request.Name.Trim();
                var checkData = _oTGroupRepository.GetByName(request.Name);
                if (checkData != null)
                {
                    return Ok(new Result("Tên đã bị trùng"));
                }
                // GetExist searches the field named "Code"; any hit means the code is already used
                // by another group.
                var checkCode = _oTGroupRepository.GetExist("Code", request.Code);
                if (checkCode != null)
                {
                    return Ok(new Result("Mã đã bị trùng"));
                }
                var data = new OTGroup();
                data.Name = request.Name;
                data.Code = request.Code;
                data.SingleOrMultichoice = request.SingleOrMultichoice;
                data.Description = request.Description;

                // Add runs before the mirror is built because the mirror copies data.Id. Update,
                // Delete and MigrateOTGroup later find the mirror through GetById with that same
                // Id.
                var result = _oTGroupRepository.Add(data);
                
                // add vào OT
                var obv = new ObservationType();
                obv.IsOTGroup = true;
                obv.Id = data.Id;
                obv.Name = request.Name;
                obv.CodeOT = request.Code;
                obv.DataType = Constants.DataType.OT_TYPE;
                obv.CreatorId = _userService.GetUserIdOnline();
                obv.CreatorName = _userService.GetFullNameOnline();
                _observationTypeRepository.Add(obv);
                return Ok(new Result(true, result));
            }
            catch (Exception ex)
            {
                // If the mirror Add throws after the group Add succeeded, the group stays stored
                // without a mirror; MigrateOTGroup creates mirrors for such groups.
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        #endregion

        #region Update
        [HttpPut("{OTGroupId}")]
        [Authorize("Quản lý danh mục")]
        public ActionResult Update(string OTGroupId, [FromBody] OTGroupRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                // The group must exist before any uniqueness check; an unknown id returns
                // NOT_FOUND.
                var data = _oTGroupRepository.GetById(OTGroupId);
                if (data == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                request.Name = request.Name.Trim();
                var checkData = _oTGroupRepository.GetByName(request.Name);
                // A match on the group's own Id is allowed, so resaving group X with its unchanged
                // name "Gram" finds X itself and proceeds.
                if (checkData != null && checkData.Id != OTGroupId)
                {
                    return Ok(new Result("Tên đã bị trùng"));
                }
                var checkCode = _oTGroupRepository.GetExist("Code", request.Code);
                if (checkCode != null && checkCode.Id != OTGroupId)
                {
                    return Ok(new Result("Mã đã bị trùng"));
                }
                data.Name = request.Name;
                data.Code = request.Code;
                data.SingleOrMultichoice = request.SingleOrMultichoice;
                data.Description = request.Description;
                var result = _oTGroupRepository.Update(OTGroupId, data);
                
                // update vào OT
                var obv = _observationTypeRepository.GetById(OTGroupId);
                if (obv != null)
                {
                    obv.Name = request.Name;
                    obv.CodeOT = request.Code;
                    obv.DataType = Constants.DataType.OT_TYPE;
                    _observationTypeRepository.Update(OTGroupId, obv);

                } else
                {
                    // xử lý trường hợp hệ thống cũ chưa cập nhật
                    obv = new ObservationType();
                    // Built with the same fields as in Add, including the current user as creator.
                    obv.IsOTGroup = true;
                    obv.Id = data.Id;
                    obv.Name = request.Name;
                    obv.CodeOT = request.Code;
                    obv.DataType = Constants.DataType.OT_TYPE;
                    obv.CreatorId = _userService.GetUserIdOnline();
                    obv.CreatorName = _userService.GetFullNameOnline();
                    _observationTypeRepository.Add(obv);
                }
                return Ok(new Result(true, result));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        #endregion

        #region Delete
        [HttpDelete("{OTGroupId}")]
        [Authorize("Quản lý danh mục")]
        public ActionResult Delete(string OTGroupId)
        {
            try
            {
                var data = _oTGroupRepository.GetById(OTGroupId);
                if (data == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // The group is deleted before its mirror. A missing mirror is tolerated, so a
                // group that never had one still deletes successfully.
                _oTGroupRepository.Delete(data);
                // xóa OT tương ứng
                var obv = _observationTypeRepository.GetById(OTGroupId);
                if (obv != null)
                {
                    _observationTypeRepository.Delete(obv);
                }
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        #endregion

        [HttpGet("MigrateOTGroup")]
        [Authorize("Quản lý danh mục")]
        public ActionResult MigrateOTGroup()
        {
            try
            {
                // Reconciles every stored group with its mirror by Id: existing mirrors get Name,
                // CodeOT and DataType overwritten, and missing ones are created. A second run
                // finds every mirror and only rewrites the same values.
                var lst = _oTGroupRepository.GetAll();
                foreach (var item in lst)
                {
                    // add vào OT
                    var obv = _observationTypeRepository.GetById(item.Id);
                    if (obv != null)
                    {
                        obv.Name = item.Name;
                        obv.CodeOT = item.Code;
                        obv.DataType = Constants.DataType.OT_TYPE;
                        _observationTypeRepository.Update(item.Id, obv);

                    } else
                    {
                         obv = new ObservationType();
                         obv.IsOTGroup = true;
                         obv.Id = item.Id;
                         obv.Name = item.Name;
                         obv.CodeOT = item.Code;
                         obv.DataType = Constants.DataType.OT_TYPE;
                         // Mirrors created here are stamped with whoever calls this endpoint.
                         obv.CreatorId = _userService.GetUserIdOnline();
                         obv.CreatorName = _userService.GetFullNameOnline();
                         _observationTypeRepository.Add(obv);
                    }
                }

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        /// <summary>
        /// Static log4net logger shared by every catch block in this controller.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(OTGroupController));
    }
}
