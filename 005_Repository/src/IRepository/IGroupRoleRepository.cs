/*
 * Group-role mappings looked up by one or more group ids. Both deletes by group id are
 * asynchronous and return Task<bool>.
 */
using Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Repository.IRepository
{
    public interface IGroupRoleRepository: IRepository<GroupRole>
    {
        List<GroupRole> GetByGroupId(string groupId);
        /// <summary>
        /// The parameter is named groupId but holds a list of ids.
        /// </summary>
        List<GroupRole> GetByGroupIds(List<string> groupId);
        Task<bool> DeleteByGroupId(string groupId);
        Task<bool> HardDeleteByGroupId(string groupId);
    }
}
