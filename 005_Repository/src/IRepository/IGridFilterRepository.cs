/*
 * Grid filter lookups by one group id, by role type, or by a list of group ids.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IGridFilterRepository: IRepository<GridFilter>
    {
        GridFilter GetByGroupId(string groupId);
        /// <summary>
        /// Despite the GetByGroup prefix, this takes a RoleType, not a group id.
        /// </summary>
        GridFilter GetByGroupByType(Constants.RoleType type);
        List<GridFilter> GetEnableByGroupIds(List<string> groupIds);
    }
}
