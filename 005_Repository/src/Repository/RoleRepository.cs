/*
 * Resolves the roles of a group or a user. A user's roles are found by going from the user to
 * their group ids through the user-group mapping, then to role ids through the group-role
 * repository, and finally loading the Role documents with matching ids.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using Repository.IRepository;
using Models;

namespace Repository.Repository
{
    public class RoleRepository:GenericRepository<Role>,IRoleRepository
    {
        private readonly IUserGroupMappingRepository _userGroupMappingRepository;
        private readonly IUsersRepository usersRepository;
        private readonly IGroupRoleRepository groupRoleRepository;
        public RoleRepository(IUserGroupMappingRepository userGroupMappingRepository,IUsersRepository usersRepository, IGroupRoleRepository groupRoleRepository, IDatabaseContext context) : base(context)
        {
            _userGroupMappingRepository = userGroupMappingRepository;
            this.usersRepository = usersRepository;
            this.groupRoleRepository = groupRoleRepository;
        }
        /// <summary>
        /// A group with no role links yields an empty list.
        /// </summary>
        public List<Role> GetByGroupId(string groupId)
            =>Filter(Builders<Role>.Filter.In(t => t.Id, groupRoleRepository.GetByGroupId(groupId).Select(t => t.RoleId).ToList()));

        public List<Role> GetByUserID(string userId)
        {
            var roleByUserId = new HashSet<Role>();
            var user = usersRepository.GetById(userId);
            // A missing or disabled user gets no roles, even if group mappings still exist.
            if (user == null || user.Disable) return roleByUserId.ToList();
            var groupIds = _userGroupMappingRepository.GetGroupIdsByUserId(userId);
            // Distinct drops role ids shared by several groups before the In filter.
            var roleIds = groupRoleRepository.GetByGroupIds(groupIds).Select(t => t.RoleId).Distinct().ToList();
            return Filter(Builders<Role>.Filter.In(t => t.Id, roleIds));
        }

        /// <summary>
        /// Names are gathered into a set, so two roles with the same Name count once.
        /// </summary>
        public HashSet<string> GetRoleNamesByUserID(string userId)
            => new HashSet<string>(GetByUserID(userId).Select(t => t.Name).ToList());
    }
}
