/*
 * Handles create, read, update, soft delete and search for observation types, each stored with an
 * optional OT group and the current user's id and name. Create and Update run the same checks in
 * order: unique CodeOT, unique Name, a non-empty DataSource for single- and multi-select data
 * types, and an existing OT group when one is named. After these checks they fill the group and
 * user fields and call SetValue with the request. Every action wraps its repository work in a
 * try/catch that logs at Fatal level and replies with the shared exception message, and all
 * replies are HTTP 200 responses.
 */
using System;
using System.Linq;
using log4net;
using DPSApi.Helper;
using Helpers;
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
    public class ObservationTypeController : ControllerBase
    {
        private readonly IObservationTypeRepository _observationTypeRepository;
        private readonly IOTGroupRepository _oTGroupRepository;
        /// <summary>
        /// Supplies the id and username of the signed-in user, which Create and Update record on
        /// the observation type.
        /// </summary>
        private readonly IUserService _userService;

        private static readonly ILog _log = LogManager.GetLogger(typeof(ObservationTypeController));

        public ObservationTypeController(IObservationTypeRepository observationTypeRepository, IUserService userService,
            IOTGroupRepository oTGroupRepository)
        {
            _observationTypeRepository = observationTypeRepository;
            _userService = userService;
            _oTGroupRepository = oTGroupRepository;
        }

        [HttpPost]
        [Authorize("Quản lý danh mục")]
        public ActionResult Create([FromBody] ObservationTypeRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                // CodeOT is checked before Name, so a request that duplicates both reports only
                // the code conflict.
                var codeExist = _observationTypeRepository.GetExist("CodeOT", request.CodeOT);
                if (codeExist != null)
                {
                    return Ok(new Result("Mã đã tồn tại"));
                }

                var nameExist = _observationTypeRepository.GetExist("Name", request.Name);
                if (nameExist != null)
                {
                    return Ok(new Result("Tên đã tồn tại"));
                }

                // Selection data types need options, so a null or empty DataSource is rejected for
                // them, while other data types pass without any.
                if(request.DataType == Constants.DataType.SINGLE_SELECT || request.DataType == Constants.DataType.MULTI_SELECT)
                {
                    if(request.DataSource == null || request.DataSource.Count() == 0)
                    {
                        return Ok(new Result("Kiểu dữ liệu lựa chọn cần có giá trị"));
                    }
                }

                // These are the defaults when no group is given: the empty object id and an empty
                // group name.
                var OTGroupId = Constants.OBJECT_ID_EMPTY;
                var OTGroupName = "";
                if (!string.IsNullOrEmpty(request.OTGroupId))
                {
                    // A group id that is supplied but not found fails the request instead of being
                    // dropped.
                    var OTGroup = _oTGroupRepository.GetById(request.OTGroupId);
                    if(OTGroup == null)
                    {
                        return Ok(new Result("Không tồn tại OT Group"));
                    }
                    OTGroupId = request.OTGroupId;
                    OTGroupName = OTGroup.Name;
                }

                // The group and creator fields are assigned before SetValue(request) is called.
                var userId = _userService.GetUserIdOnline();
                var model = new ObservationType();
                model.CreatorId = userId;
                model.CreatorName = _userService.GetUsernameOnline();
                model.OTGroupId = OTGroupId;
                model.OTGroupName = OTGroupName;
                model.SetValue(request);

                _observationTypeRepository.Add(model);

                return Ok(new Result(true, model));
            }
            catch(Exception e)
            {
                _log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPut("{id}")]
        [Authorize("Quản lý danh mục")]
        public ActionResult Update(string id, [FromBody] ObservationTypeRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                // The existing record is loaded first, so an unknown id is reported before any
                // uniqueness check runs.
                var model = _observationTypeRepository.GetById(id);
                if(model == null)
                {
                    return Ok(new Result("Không tồn tại Observation Type"));
                }
                var codeExist = _observationTypeRepository.GetExist("CodeOT", request.CodeOT);
                // Matches on the record's own id are exempt, so an update that keeps its code or
                // name succeeds.
                if (codeExist != null && codeExist.Id != id)
                {
                    return Ok(new Result("Mã đã tồn tại"));
                }

                var nameExist = _observationTypeRepository.GetExist("Name", request.Name);
                if (nameExist != null && nameExist.Id != id)
                {
                    return Ok(new Result("Tên đã tồn tại"));
                }

                if (request.DataType == Constants.DataType.SINGLE_SELECT || request.DataType == Constants.DataType.MULTI_SELECT)
                {
                    if (request.DataSource == null || request.DataSource.Count() == 0)
                    {
                        return Ok(new Result("Kiểu dữ liệu lựa chọn cần có giá trị"));
                    }
                }

                if (!string.IsNullOrEmpty(request.OTGroupId))
                {
                    var OTGroup = _oTGroupRepository.GetById(request.OTGroupId);
                    if (OTGroup == null)
                    {
                        return Ok(new Result("Không tồn tại OT Group"));
                    }
                    model.OTGroupId = request.OTGroupId;
                    model.OTGroupName = OTGroup.Name;
                }
                else
                {
                    // Setting the empty id here detaches the type from its group when the request
                    // names none.
                    model.OTGroupId = Constants.OBJECT_ID_EMPTY;
                }

                // Each update writes the current user into CreatorId and CreatorName, replacing
                // the previous values.
                model.CreatorId = _userService.GetUserIdOnline();
                model.CreatorName = _userService.GetUsernameOnline();
                model.SetValue(request);

                _observationTypeRepository.Update(id, model);

                return Ok(new Result(true, model));
            }
            catch(Exception e)
            {
                _log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpGet("{id}")]
        [Authorize("Quản lý danh mục")]
        public ActionResult GetById(string id)
        {
            try
            {
                // There is no null check, so an unknown id still returns a success Result carrying
                // whatever GetById returned.
                var observationType = _observationTypeRepository.GetById(id);
                return Ok(new Result(true, observationType));
            }
            catch (Exception e)
            {
                _log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("Search")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Search(bool all, [FromBody] ObservationTypeSearchRequest request)
        {
            var totalRecord = 0;
            try
            {
                // `all` comes from the query string rather than the JSON body and is passed to the
                // repository together with IsEnable. The repository fills totalRecord by reference
                // for PageResponse.
                var ot = _observationTypeRepository.Search(request.Keyword, request.Take, request.Skip, ref totalRecord, request.SortField, request.SortDir, request.IsEnable, all);

                return Ok(new Result(true, new PageResponse(totalRecord, ot)));
            }
            catch (Exception e)
            {
                _log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpDelete("{id}")]
        [Authorize("Quản lý danh mục")]
        public ActionResult Delete(string id)
        {
            try
            {
                var model = _observationTypeRepository.GetById(id);
                if(model == null)
                {
                    return Ok(new Result("Không tồn tại Observation Type"));
                }

                // Deletion is soft: the record is kept with IsDeleted set and saved through
                // Update.
                model.IsDeleted = true;

                _observationTypeRepository.Update(id, model);

                return Ok(new Result(true));
            }
            catch (Exception e)
            {
                _log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
    }
}
