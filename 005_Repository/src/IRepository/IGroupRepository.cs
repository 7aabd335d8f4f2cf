using Models;
using Models.Request;
using System.Collections.Generic;

namespace Repository.IRepository
{
    /// <summary>
    /// Groups, with paging through an out count.
    /// </summary>
    public interface IGroupRepository : IRepository<Group>
    {
        List<Group> GetGroupsByUserId(string userId);
        /// <summary>
        /// out total must be assigned by every implementation.
        /// </summary>
        List<Group> FilterGroup(SearchAndSortRequest request, out int total);
    }
}
