/*
 * Keeps the many-to-many links between users and groups. It lists a user's groups or a group's
 * users as id lists, finds a single pair, and marks a group's links deleted in bulk. Apart from
 * DeleteByGroupId, which writes through the context's UserGroupMappings collection, all reads go
 * through the inherited GetQueryable.
 */
using Models;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq; 
using System.Threading.Tasks;
using Repository.IRepository;

namespace Repository.Repository
{
    /// <summary>
    /// UserGroupMappingRepository
    /// </summary>
    public class UserGroupMappingRepository : GenericRepository<UserGroupMapping>, IUserGroupMappingRepository
    {
        private IDatabaseContext _context;

        public UserGroupMappingRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// deleteByGroupId
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteByGroupId(string groupId)
        {
            // Deletion is soft: IsDeleted is set to true and the documents stay in the collection.
            var update = Builders<UserGroupMapping>.Update.Set(t => t.IsDeleted, true);
            // Marks every mapping of the group at once, whatever user it belongs to.
            await _context.UserGroupMappings.UpdateManyAsync(t => t.GroupId == groupId, update);
            // The result is true even when no mapping matched; a failing write throws instead of
            // returning false.
            return true;
        }

        /// <summary>
        /// getByUserId
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<UserGroupMapping> GetByUserId(string userId)
        {
            return GetQueryable().Where(t => t.UserId == userId).ToList();
        }

        /// <summary>
        /// GetByUserIdAndGroupId
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public UserGroupMapping GetByUserIdAndGroupId(string userId, string groupId)
        {
            // Null if this user is not linked to the group.
            return GetQueryable().Where(t => t.GroupId == groupId && t.UserId == userId).FirstOrDefault();
        }

        /// <summary>
        /// GetGroupIdsByUserId
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<string> GetGroupIdsByUserId(string userId)
        {
            // Projects one group id per mapping, so duplicate mappings give duplicate ids.
            return GetQueryable().Where(t => t.UserId == userId).Select(t => t.GroupId).ToList();
        }

        /// <summary>
        /// getUsersByGroupId
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<string> GetUsersByGroupId(string groupId)
        {
            // Returns user ids, one per mapping of the group, not user records.
            return GetQueryable().Where(t => t.GroupId == groupId).Select(t => t.UserId).ToList();
        }
    }
}
