/*
 * User-group mappings: lookups in both directions, a single mapping, and an asynchronous delete by
 * group.
 */
using Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Repository.IRepository
{
    public interface IUserGroupMappingRepository : IRepository<UserGroupMapping>
    {
        /// <summary>
        /// Returns group ids as strings, not mapping entities.
        /// </summary>
        List<string> GetGroupIdsByUserId(string userId);
        List<string> GetUsersByGroupId(string groupId);
        /// <summary>
        /// Asynchronous, returning Task&lt;bool&gt;, unlike the other calls here.
        /// </summary>
        Task<bool> DeleteByGroupId(string groupId);
        UserGroupMapping GetByUserIdAndGroupId(string userId, string groupId);
        List<UserGroupMapping> GetByUserId(string userId);
    }
}
