/*
 * Reads and deletes groups, and pages them for search screens. Membership is resolved through the
 * user-group mapping repository. Deleting a group also clears its role links and user mappings
 * through the two injected repositories. FilterGroup narrows a queryable by keyword and then sorts
 * it. It counts the matches before paging, so callers get both one page and the full total.
 */
using Models;
using Models.Request;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;

namespace Repository.Repository
{
    public class GroupRepository : GenericRepository<Group>, IGroupRepository
    {
        private readonly IDatabaseContext _context;
        private readonly IUserGroupMappingRepository _userGroupMappingRepository;
        private readonly IGroupRoleRepository _groupRoleRepository;

        public GroupRepository(IDatabaseContext context,
            IUserGroupMappingRepository userGroupMappingRepository,
            IGroupRoleRepository groupRoleRepository) : base(context)
        {
            _context = context;
            _userGroupMappingRepository = userGroupMappingRepository;
            _groupRoleRepository = groupRoleRepository;
        }

        /// <summary>
        /// The user's group ids come from the mapping repository and are then matched with an In
        /// filter. A user with no mappings gets an empty list.
        /// </summary>
        public List<Group> GetGroupsByUserId(string userId)
        {
            var groupIds = _userGroupMappingRepository.GetGroupIdsByUserId(userId);

            var filter = Builders<Group>.Filter.In(t => t.Id, groupIds);
            return Filter(filter);
        }

        /// <summary>
        /// The group itself is deleted first. Its role links are then flagged IsDeleted by
        /// GroupRoleRepository.DeleteByGroupId, and its user mappings are removed last. The
        /// returned value is only the base delete result, not the outcome of the two cleanups.
        /// </summary>
        public async override Task<bool> DeleteAsync(Group obj)
        {
            var result = await base.DeleteAsync(obj);

            await _groupRoleRepository.DeleteByGroupId(obj.Id);
            await _userGroupMappingRepository.DeleteByGroupId(obj.Id);

            return result;
        }

        public List<Group> FilterGroup(SearchAndSortRequest request, ref int total)
        {
            var keyword = request.Keyword;

            var query = GetQueryable();

            // Both the keyword and Name are lowercased, so the match ignores case. For example,
            // "ADM" finds "Admins".
            if (!string.IsNullOrEmpty(keyword))
            {
                keyword = keyword.ToLower();
                query = query.Where(t => t.Name.ToLower().Contains(keyword));
            }

            // The order defaults to descending Id when either the sort field or the direction is
            // missing.
            if (string.IsNullOrEmpty(request.SortField) || string.IsNullOrEmpty(request.SortDir))
            {
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                // Only the exact string "asc" sorts ascending; any other direction sorts
                // descending.
                var asc = request.SortDir == "asc";

                switch (request.SortField)
                {
                    case "Name":
                        query = asc ? query.OrderBy(t => t.Name) : query.OrderByDescending(t => t.Name);
                        break;
                    case "Id":
                        query = asc ? query.OrderBy(t => t.Id) : query.OrderByDescending(t => t.Id);
                        break;
                    // An unrecognised sort field leaves the query unsorted.
                    default:
                        break;
                }
            }

            // The total is counted after the keyword filter but before Skip and Take, so it covers
            // all matching groups, not just the returned page.
            total = query.Count();
            return query.Skip(request.Skip).Take(request.Take).ToList();
        }
    }
}
