/*
 * Stores the links between groups and roles. It offers two kinds of removal. DeleteByGroupId only
 * flags the links IsDeleted, and GroupRepository.DeleteAsync uses it. HardDeleteByGroupId removes
 * the documents from the collection. The lookups read through the base repository by one group id
 * or by a list of group ids.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Repository.Repository
{
    public class GroupRoleRepository : GenericRepository<GroupRole>, IGroupRoleRepository
    {
        private IDatabaseContext _context;
        public GroupRoleRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Every link with this group id gets IsDeleted set to true in a single UpdateMany. The
        /// method returns true whatever the update matched.
        /// </summary>
        public async Task<bool> DeleteByGroupId(string groupId)
        {
            var update = Builders<GroupRole>.Update.Set(t => t.IsDeleted, true);

            await _context.GroupRoles.UpdateManyAsync(t => t.GroupId == groupId, update);

            return true;
        }

        public List<GroupRole> GetByGroupId(string groupId)
        {
            return GetQueryable().Where(t => t.GroupId == groupId).ToList();
        }

        /// <summary>
        /// This is an In filter, so an empty groupIds list matches no documents.
        /// </summary>
        public List<GroupRole> GetByGroupIds(List<string> groupIds)
        {
            var filter = Builders<GroupRole>.Filter.In(t => t.GroupId, groupIds);
            return Filter(filter);
        }

        /// <summary>
        /// Unlike DeleteByGroupId, this removes the matching documents outright. The result only
        /// reports whether the server acknowledged the delete, not how many documents went.
        /// </summary>
        public async Task<bool> HardDeleteByGroupId(string groupId)
        {
            var filter = Builders<GroupRole>.Filter.Eq(t => t.GroupId, groupId);

            var result = await DbSet.DeleteManyAsync(filter);
            return result.IsAcknowledged;
        }
    }
}
