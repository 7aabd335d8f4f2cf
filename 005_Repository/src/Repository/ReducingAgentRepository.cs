/*
 * Filters, sorts and pages ReducingAgent documents. GetQuery builds the filtered and ordered
 * query, and GetListByFilter counts it and takes one page. GetByName finds the entry whose name
 * matches exactly.
 */
using Models;
using Models.Request.ReducingAgent;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;
using Utilities.Extension;

namespace Repository.Repository
{
    public class ReducingAgentRepository : GenericRepository<ReducingAgent>, IReducingAgentRepository
    {
        public ReducingAgentRepository(IDatabaseContext context) : base(context) { }

        /// <summary>
        /// The total is counted before paging, so it covers every match. A pageSize of 0 means
        /// "all": the filter is rewritten to one page of total items (10000 if nothing matched),
        /// and the caller sees the changed values. For example, page 3 with pageSize 20 skips 40
        /// and takes 20.
        /// </summary>
        public List<ReducingAgent> GetListByFilter(ReducingAgentFilterRequest filter, ref int total)
        {
            var queryable = GetQuery(filter);
            total = queryable.Count();
            if (filter.pageSize == 0)
            {
                filter.pageSize = total > 0 ? total : 10000;
                filter.page = 1;
            }
            return queryable.Skip((filter.page - 1) * filter.pageSize).Take(filter.pageSize).ToList();
        }

        /// <summary>
        /// Each filter is added only when its value is set, so an empty request returns the whole
        /// collection ordered by Id, newest first.
        /// </summary>
        public IMongoQueryable<ReducingAgent> GetQuery(ReducingAgentFilterRequest request)
        {
            var result = GetQueryable();

            //Filter by id
            if (request.Id != null)
            {
                result = result.Where(en => en.Id == request.Id);
            }

            if (!request.Name.IsNullOrEmpty())
            {
                // Upper-casing both sides makes the name filter a case-insensitive substring
                // match.
                result = result.Where(t => t.Name.ToUpper().Contains(request.Name.ToUpper()));
            }
            //Sort
            string sortField = "";
            // Only the first sort entry is used; a dir other than "asc" sorts descending.
            bool asc = true;
            if (request.sort != null && request.sort.Length > 0)
            {
                sortField = request.sort[0].field;
                asc = request.sort[0].dir == "asc";
            }
            if (string.IsNullOrEmpty(sortField))
            {
                result = result.OrderByDescending(t => t.Id);
            }
            else
            {
                switch (sortField)
                {
                    case "Name":
                        result = asc ? result.OrderBy(t => t.Name) : result.OrderByDescending(t => t.Name);
                        break;
                    case "CreatedDate":
                        result = asc ? result.OrderBy(t => t.CreatedDate) : result.OrderByDescending(t => t.CreatedDate);
                        break;
                    // Only Name and CreatedDate are sortable; any other field leaves the query in
                    // storage order.
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Exact, case-sensitive match that returns the first hit or null.
        /// </summary>
        public ReducingAgent GetByName(string name)
        {
            return GetQueryable().Where(t => t.Name == name).FirstOrDefault();
        }
    }
}
