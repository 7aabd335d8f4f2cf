/*
 * Roles fetched by group or by user, or as the user's role names.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IRoleRepository : IRepository<Role>
    {
        List<Role> GetByGroupId(string groupId);
        List<Role> GetByUserID(string userId);
        /// <summary>
        /// The names come back as a HashSet&lt;string&gt;, which suits membership checks.
        /// </summary>
        HashSet<string> GetRoleNamesByUserID(string userId);
    }
}
