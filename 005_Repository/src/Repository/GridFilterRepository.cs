/*
 * Reads grid filter documents from the generic base repository by role type, by group id, or as
 * the enabled set for a list of groups. Each single lookup returns the first match or null.
 */
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using Repository.IRepository;
using Utilities;

namespace Repository.Repository
{
    public class GridFilterRepository : GenericRepository<GridFilter>, IGridFilterRepository
    {
        public GridFilterRepository(IDatabaseContext context) : base(context)
        {
        }

        public GridFilter GetByGroupByType(Constants.RoleType type)
        {
            return GetQueryable().Where(t => t.Type == type).FirstOrDefault();
        }

        /// <summary>
        /// A filter matches when groupId is one of the entries in its GroupIds array. If several
        /// filters list the same group, only the first one the query yields is returned.
        /// </summary>
        public GridFilter GetByGroupId(string groupId)
        {
            return GetQueryable().Where(t => t.GroupIds.Contains(groupId)).FirstOrDefault();
        }

        /// <summary>
        /// A filter is kept only when Enable is true and at least one of its GroupIds appears in
        /// groupIds.
        /// </summary>
        public List<GridFilter> GetEnableByGroupIds(List<string> groupIds)
        {
            // NotSpecified filters are returned for every group; results come back lowest Priority
            // first.
            return GetQueryable().Where(t => t.Enable && (groupIds.Any(g => t.GroupIds.Contains(g)) || t.Type == Constants.RoleType.NotSpecified)).OrderBy(t => t.Priority).ToList();
        }
    }
}
