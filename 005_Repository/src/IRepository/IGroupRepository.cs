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
        /// total is passed by ref and assigned by every implementation.
        /// </summary>
        List<Group> FilterGroup(SearchAndSortRequest request, ref int total);
    }
}
