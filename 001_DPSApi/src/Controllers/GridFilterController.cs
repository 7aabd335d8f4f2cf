/*
 * Manages grid filter rules, each holding a name, a priority, an enabled flag, two filter roles
 * and two sort roles, and scoped either to the whole system (RoleType.All) or to a set of groups.
 * The class-level Authorize attribute gates every action with the same permission. Add and Update
 * share one validation order: at most one system-wide rule may exist and it carries no groups,
 * every listed group must exist, and names must be unique. Delete is soft: it flags the record and
 * saves it through Update. In the catch blocks, the common exception text is returned as the OK
 * body on its own, without a Result.
 */
using Microsoft.AspNetCore.Mvc;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Models;

namespace DPSApi.Controllers
{
    using log4net;
    using Models.Request;

    [ApiController]
    [Route("api/[controller]")]
    [Produces("application/json")]
    [global::Helpers.Authorize("Cấu hình hệ thống")]
    public class GridFilterController : ControllerBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GridFilterController));
        /// <summary>
        /// The group repository is used only to confirm that the requested group ids exist.
        /// </summary>
        private readonly IGridFilterRepository _gridFilterRepository;
        private readonly IGroupRepository _groupRepository;

        public GridFilterController(IGridFilterRepository gridFilterRepository, IGroupRepository groupRepository)
        {
            _gridFilterRepository = gridFilterRepository;
            _groupRepository = groupRepository;
        }

        [HttpGet]
        public ActionResult Get()
        {
            try
            {
                // Results are returned as the repository gives them; this controller applies no
                // filtering or ordering.
                var list = _gridFilterRepository.GetAll();
                return Ok(new Result(true, list));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(Utilities.ErrorConstants.CommonMessage.EXCEPTION);
            }
        }

        [HttpGet("{id}")]
        public ActionResult GetById(string id)
        {
            try
            {
                // An unknown id yields success true with null data rather than an error.
                var filter = _gridFilterRepository.GetById(id);
                return Ok(new Result(true, filter));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(Utilities.ErrorConstants.CommonMessage.EXCEPTION);
            }
        }

        [HttpPost]
        public ActionResult Add([FromBody] GridFilterRequest request)
        {
            // Model validation failures return the ModelState wrapped in a Result before any
            // repository call.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                if (request.Type == Constants.RoleType.All)
                {
                    // Any stored system-wide rule blocks a second one, because on create no
                    // existing id can match.
                    var existedFilter = _gridFilterRepository.GetByGroupByType(Constants.RoleType.All);
                    if (existedFilter != null)
                    {
                        return Ok(new Result("Đã tồn tại quy tắc cho toàn hệ thống"));
                    }
                    // Group ids sent with a system-wide rule are discarded, so such a rule is
                    // stored with an empty group list.
                    request.GroupIds = new List<string>();
                }
                else
                {
                    // Duplicates in the request are removed before counting: ["g1","g1","g2"] with
                    // both groups stored compares 2 to 2 and passes. If GroupIds is null and the
                    // lookup still returns a list, Distinct throws and the catch block answers.
                    var groups = _groupRepository.GetByIds(request.GroupIds);
                    // Rejected unless every requested id resolves to a stored group.
                    if (groups == null || groups.Count != request.GroupIds.Distinct().Count())
                    {
                        return Ok(new Result("Không tồn tại nhóm"));
                    }
                }

                // Matches the Name field against any stored rule; on create every match is a
                // clash.
                var existed = _gridFilterRepository.GetExist("Name", request.Name);
                if (existed != null)
                {
                    return Ok(new Result("Tên đã tồn tại"));
                }

                var filter = new GridFilter();
                filter.GroupIds = request.GroupIds;
                filter.Name = request.Name;
                filter.Type = request.Type;
                // A new rule always starts enabled, whatever the request's Enable value; only
                // Update copies Enable from the request.
                filter.Enable = true;
                filter.Priority = request.Priority;
                filter.RoleFilter1 = request.RoleFilter1;
                filter.RoleFilter2 = request.RoleFilter2;
                filter.RoleSort1 = request.RoleSort1;
                filter.RoleSort2 = request.RoleSort2;

                var result = _gridFilterRepository.Add(filter);
                return Ok(new Result(true, result));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(Utilities.ErrorConstants.CommonMessage.EXCEPTION);
            }
        }

        [HttpPut("{id}")]
        public ActionResult Update(string id, [FromBody] GridFilterRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                if (request.Type == Constants.RoleType.All)
                {
                    var existedFilter = _gridFilterRepository.GetByGroupByType(Constants.RoleType.All);
                    // The existing system-wide rule is allowed when it is the rule being updated,
                    // so a rule can keep its All type across edits.
                    if (existedFilter != null && existedFilter.Id != id)
                    {
                        return Ok(new Result("Đã tồn tại quy tắc cho toàn hệ thống"));
                    }
                    request.GroupIds = new List<string>();
                }
                else
                {
                    var groups = _groupRepository.GetByIds(request.GroupIds);
                    if (groups == null || groups.Count != request.GroupIds.Distinct().Count())
                    {
                        return Ok(new Result("Không tồn tại nhóm"));
                    }
                }

                // The rule is loaded only after type and group validation, so an unknown id with
                // bad groups gets the group message first.
                var filter = _gridFilterRepository.GetById(id);
                if (filter == null)
                {
                    return Ok(new Result("Không tồn tại quy tắc"));
                }

                var existed = _gridFilterRepository.GetExist("Name", request.Name);
                // A name match on the same id is this rule itself and is not a clash.
                if (existed != null && existed.Id != id)
                {
                    return Ok(new Result("Tên đã tồn tại"));
                }

                filter.GroupIds = request.GroupIds;
                filter.Name = request.Name;
                filter.GroupName = request.Name;
                filter.Type = request.Type;
                filter.Priority = request.Priority;
                filter.RoleFilter1 = request.RoleFilter1;
                filter.RoleFilter2 = request.RoleFilter2;
                filter.RoleSort1 = request.RoleSort1;
                filter.RoleSort2 = request.RoleSort2;
                // Unlike Add, the enabled state follows the request, so an update can disable a
                // rule.
                filter.Enable = request.Enable;

                var result = _gridFilterRepository.Update(id, filter);
                return Ok(new Result(true, result));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(Utilities.ErrorConstants.CommonMessage.EXCEPTION);
            }
        }

        [HttpDelete("{id}")]
        public ActionResult Delete(string id)
        {
            try
            {
                var filter = _gridFilterRepository.GetById(id);
                if (filter == null)
                {
                    return Ok(new Result("Không tồn tại quy tắc"));
                }
                // The record stays stored with IsDeleted set and is written back through Update;
                // the flagged filter is returned to the caller.
                filter.IsDeleted = true;
                _gridFilterRepository.Update(id, filter);

                return Ok(new Result(true, filter));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(Utilities.ErrorConstants.CommonMessage.EXCEPTION);
            }
        }
    }
}
