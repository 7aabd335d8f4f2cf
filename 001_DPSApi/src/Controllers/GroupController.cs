/*
 * Exposes HTTP endpoints for managing user groups: creating, reading, updating and deleting
 * groups, linking users to groups, and setting the roles attached to each group. A group's roles
 * are stored as GroupRole records that copy each role's name and code. A user's Roles list is
 * another stored copy, built from the role names of every group the user belongs to. For that
 * reason, every action that changes membership or a group's roles ends by calling one of the
 * UpdateUserRole overloads, so stored user roles follow the new mappings. Every endpoint answers
 * HTTP 200 with a Result wrapper, and validation failures, lookups that find nothing and caught
 * exceptions are reported inside that wrapper rather than through status codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DPSApi.Helper;
using Helpers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.ItemView;
using Models.Request;
using Repository.IRepository;
using Utilities;

namespace DPSApi.Controllers
{
    /// <summary>
    /// Every action in this controller is covered by this class-level Authorize policy; none of
    /// them declares its own attribute.
    /// </summary>
    [Authorize("Quản lý group user")]
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class GroupController : ControllerBase
    {
        /// <summary>
        /// Shared by all instances; each caught exception is written at Fatal level before the
        /// generic exception Result is returned.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GroupController));

        /// <summary>
        /// Injected repositories are the controller's only fields, so no request state is kept
        /// between calls.
        /// </summary>
        private readonly IGroupRepository _groupRepository;
        private readonly IUsersRepository _usersRepository;
        private readonly IGroupRoleRepository _groupRoleRepository;
        private readonly IRoleRepository _roleRepository;
        private readonly IUserGroupMappingRepository _userGroupMappingRepository;

        public GroupController(IGroupRepository groupRepository, IUserGroupMappingRepository userGroupMappingRepository,
            IUsersRepository usersRepository, IGroupRoleRepository groupRoleRepository, IRoleRepository roleRepository)
        {
            _groupRepository = groupRepository;
            _userGroupMappingRepository = userGroupMappingRepository;
            _usersRepository = usersRepository;
            _groupRoleRepository = groupRoleRepository;
            _roleRepository = roleRepository;
        }

        /// <summary>
        /// Returns one page of groups plus the total number of matches. FilterGroup fills total
        /// through the ref parameter, so total is only meaningful after that call. Each group on
        /// the page then gets its own GetByGroupId lookup for role names, so a page of 20 groups
        /// costs 21 repository calls.
        /// </summary>
        [HttpPost("Search")]
        public ActionResult GetAll(SearchAndSortRequest request)
        {
            try
            {
                var total = 0;
                var items = _groupRepository.FilterGroup(request, ref total);
                var list = new List<GroupResponse>();
                foreach (var item in items)
                {
                    // Only the role names reach the response; the role ids and codes held on
                    // GroupRole are dropped.
                    var lstRole = _groupRoleRepository.GetByGroupId(item.Id).Select(t => t.RoleName).ToList();
                    var res = new GroupResponse(item);
                    res.Roles = lstRole;
                    list.Add(res);
                }

                return Ok(new Result(true, new PageResponse(total, list)));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Returns the stored group entity as it is, with no null check, so whatever GetById
        /// returns for an unknown id is wrapped in a success Result.
        /// </summary>
        [HttpGet("{id}")]
        public ActionResult GetById(string id)
        {
            try
            {
                var obj = _groupRepository.GetById(id);
                
                return  Ok(new Result(true, obj));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Creates a group only when GetExist finds no group with the same Name; only Name and Desc
        /// come from the request, and every other Group field keeps its default.
        /// </summary>
        [HttpPost]
        public ActionResult AddGroup(GroupRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var exitedGroup = _groupRepository.GetExist("Name", request.Name);
                if (exitedGroup != null)
                {
                    return Ok(new Result("Tên nhóm đã tồn tại"));
                }

                var newGroup = new Group()
                {
                    Name = request.Name,
                    Desc = request.Desc
                };
                
                var obj = _groupRepository.Add(newGroup);
                return Ok(new Result(true, obj));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// The name check passes id as an extra argument to GetExist, and any match it returns
        /// blocks the update. That check runs before the existence check, so an unknown id whose
        /// requested name is taken reports the name message rather than NOT_FOUND.
        /// </summary>
        [HttpPut("{id}")]
        public ActionResult UpdateGroup(string id, GroupRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var exitedGroup = _groupRepository.GetExist("Name", request.Name, id);
                if (exitedGroup != null)
                {
                    return Ok(new Result("Tên nhóm đã tồn tại"));
                }

                var group = _groupRepository.GetById(id);
                if (group == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // Only Name and Desc are overwritten; the rest of the loaded entity goes back to
                // Update unchanged.
                group.Name = request.Name;
                group.Desc = request.Desc;
                
                var obj = _groupRepository.Update(id, group);
                return Ok(new Result(true, obj));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Success is reported whatever value DeleteAsync returns. No user mappings, GroupRole rows
        /// or user Roles lists are changed by this action.
        /// </summary>
        [HttpDelete("{id}")]
        public async Task<ActionResult> DeleteGroup(string id)
        {
            try
            {
                var group = _groupRepository.GetById(id);
                if (group == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                var result = await _groupRepository.DeleteAsync(group);
                return Ok(new Result(true));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Resolves a group's members in two steps: user ids from the mapping repository, then one
        /// batched fetch of the user records, each projected to UserSearchResponse.
        /// </summary>
        [HttpGet("User/{groupId}")]
        public async Task<ActionResult> GetUser(string groupId)
        {
            try
            {
                var userIds = _userGroupMappingRepository.GetUsersByGroupId(groupId);
                var users = await _usersRepository.GetByIdsAsync(userIds);
                var lstRes = new List<UserSearchResponse>();
                foreach (var user in users)
                {
                    lstRes.Add(new UserSearchResponse(user));
                }
                return Ok(new Result(true, lstRes));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        
        /// <summary>
        /// Inverse of GetUser: group ids from the mapping repository, then a batched group fetch.
        /// Unlike Search, the responses here do not have Roles filled in.
        /// </summary>
        [HttpGet("UserGroup/{userId}")]
        public async Task<ActionResult> GetGroupByUser(string userId)
        {
            try
            {
                var groupIds = _userGroupMappingRepository.GetGroupIdsByUserId(userId);
                var groups = await _groupRepository.GetByIdsAsync(groupIds);
                var lstRes = new List<GroupResponse>();
                foreach (var item in groups)
                {
                    GroupResponse res = new GroupResponse(item);
                    lstRes.Add(res);
                }
                return Ok(new Result(true, lstRes));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Replaces a user's whole group membership with the list in the request. The user must
        /// exist, and GetByIds must return exactly as many groups as ids were sent. For example,
        /// ids [A, B, X] where X matches no group return 2 groups, so the request is rejected
        /// before any mapping changes.
        /// </summary>
        [HttpPut("UserGroup/{userId}")]
        public async Task<ActionResult> UpdateGroupByUser(string userId, UserGroupsRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var user = _usersRepository.GetById(userId);
                if (user == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                var groups = _groupRepository.GetByIds(request.GroupIds);
                if (groups == null || groups.Count != request.GroupIds.Count)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                
                // Existing mappings are not compared with the request. Each one is hard-deleted
                // and the requested ones are added afresh, so even groups the user keeps get new
                // mapping records.
                var lst = _userGroupMappingRepository.GetByUserId(userId);
                foreach (var item in lst)
                {
                    _userGroupMappingRepository.HardDelete(item.Id);
                }
                foreach (var groupId in request.GroupIds)
                {
                    var userGroup = new UserGroupMapping(groupId, userId);
                    _userGroupMappingRepository.Add(userGroup);
                }
                
                // Uses the overload that takes the loaded user and the requested ids, so roles are
                // computed from the request list rather than re-read from the mappings just
                // written.
                await UpdateUserRole(user, request.GroupIds);
                return Ok(new Result(true));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        
        /// <summary>
        /// Adds one user to one group. The user must exist and must not already be mapped to that
        /// group; the group id itself is not looked up before the mapping is added.
        /// </summary>
        [HttpPost("AddUser")]
        public async Task<ActionResult> AddUser(UserGroupRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                if (_usersRepository.GetById(request.UserId) == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                var exitedMapping = _userGroupMappingRepository.GetByUserIdAndGroupId(request.UserId, request.GroupId);
                if (exitedMapping != null)
                {
                    return Ok(new Result("Thành viên đã ở trong nhóm"));
                }
                var mapping = new UserGroupMapping(request.GroupId, request.UserId);
                _userGroupMappingRepository.Add(mapping);

                // Recomputes roles from the mapping store, which by now includes the new mapping,
                // so the new group's roles are added to the user.
                await UpdateUserRole(new List<string>() {request.UserId});
                return Ok(new Result(true));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        
        /// <summary>
        /// Hard-deletes the single mapping for this user and group pair. Roles are then recomputed
        /// from the remaining mappings, so a role granted only by this group leaves the user's
        /// list.
        /// </summary>
        [HttpPost("RemoveUser")]
        public async Task<ActionResult> RemoveUser(UserGroupRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var exitedMapping = _userGroupMappingRepository.GetByUserIdAndGroupId(request.UserId, request.GroupId);
                if (exitedMapping == null)
                {
                    return Ok(new Result("Thành viên không ở trong nhóm"));
                }
                
                _userGroupMappingRepository.HardDelete(exitedMapping.Id);

                await UpdateUserRole(new List<string>() {request.UserId});
                return Ok(new Result(true));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        
        /// <summary>
        /// Replaces a group's full role set. All roles are loaded first, and a single requested id
        /// missing from that list rejects the whole request before anything is deleted. For
        /// example, roleIds [r1, r9] where r9 is unknown returns NOT_FOUND with the old roles
        /// intact.
        /// </summary>
        [HttpPost("Role/{groupId}")]
        public async Task<ActionResult> UpdateRole(string groupId, GroupRoleRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var roles = _roleRepository.GetAll();
                var group = _groupRepository.GetById(groupId);
                if (group == null)
                {
                    return Ok(new Result("Không tồn tại nhóm"));
                }
                if (request.roleIds.Any(roleId => roles.All(t => t.Id != roleId)))
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // Old GroupRole rows are removed before the new ones are built. An empty roleIds
                // list leaves the group with no roles, because AddManyAsync is skipped when
                // nothing was built.
                await _groupRoleRepository.HardDeleteByGroupId(groupId);
                var returnObject = new List<GroupRole>();
                foreach (var roleId in request.roleIds)
                {
                    var role = roles.FirstOrDefault(t => t.Id == roleId);
                    // The role found here is never null, since the check above rejected every id
                    // absent from roles. Name and Code are copied onto the GroupRole, so later
                    // changes to a Role only reach GroupRole rows that are updated again.
                    var groupRole = new GroupRole(groupId, roleId, role.Name, role.Code);
                    returnObject.Add(groupRole);
                }
                if (returnObject.Count > 0)
                {
                    returnObject = await _groupRoleRepository.AddManyAsync(returnObject);
                }
                
                
                
                // Every current member gets their stored Roles recomputed, because that list is
                // derived from the roles of this group.
                var userIds = _userGroupMappingRepository.GetUsersByGroupId(groupId);
                await UpdateUserRole(userIds);
                
                return Ok(new Result(true));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Copies Code and Name from each Role onto every GroupRole that references it, with one
        /// Update call per GroupRole. It awaits nothing, so it runs synchronously and always
        /// returns true.
        /// </summary>
        private async Task<bool> UpdateGroupRole()
        {
            var lstRole = _roleRepository.GetAll();
            var lstGroupRole = _groupRoleRepository.GetAll();
            foreach (var groupRole in lstGroupRole)
            {
                var role = lstRole.FirstOrDefault(t => t.Id == groupRole.RoleId);
                groupRole.RoleCode = role.Code;
                groupRole.RoleName = role.Name;
                _groupRoleRepository.Update(groupRole.Id, groupRole);
            }
            return true;
        }
        
        /// <summary>
        /// For each user id, reads the user's current group ids from the mapping store, gathers the
        /// GroupRoles of those groups and stores their distinct role names as the user's Roles. For
        /// example, G1 with roles [A, B] and G2 with [B, C] give Roles = [A, B, C]. It awaits
        /// nothing and always returns true.
        /// </summary>
        private async Task<bool> UpdateUserRole(List<string> userIds)
        {
            foreach (var userId in userIds)
            {
                var lstGroup = _userGroupMappingRepository.GetGroupIdsByUserId(userId);
                var lstRoles = _groupRoleRepository.GetByGroupIds(lstGroup); 
                
                
                var roles = lstRoles.Select(t => t.RoleName).Distinct().ToList();
                var curUser = _usersRepository.GetById(userId);
                curUser.Roles = roles;
                _usersRepository.Update(userId, curUser);
            }
            return true;
        }
        
        /// <summary>
        /// Same computation as the list overload, but the group ids come from the caller and the
        /// user is already loaded. This skips both the mapping lookup and a second user fetch.
        /// </summary>
        private async Task<bool> UpdateUserRole(User user, List<string> groupIds)
        {
            var lstRoles = _groupRoleRepository.GetByGroupIds(groupIds); 
            
            
            var roles = lstRoles.Select(t => t.RoleName).Distinct().ToList();
            user.Roles = roles;
            _usersRepository.Update(user.Id, user);
            return true;
        }
    }
}
