/*
 * Searches PapSmearTemplate documents by a keyword matched against Name or Code. The overload that
 * takes a string matches case-sensitively and returns every hit. The overload that takes a request
 * matches without regard to case, orders by a whitelisted field and pages through GetPaginated,
 * which also supplies the total.
 */
using Models;
using Models.Request;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Repository.Repository
{
    public class PapSmearTemplateRepository : GenericRepository<PapSmearTemplate>, IPapSmearTemplateRepository
    {
        public PapSmearTemplateRepository(IDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// The match is case-sensitive. A null or empty keyword skips the filter and returns the
        /// whole collection.
        /// </summary>
        public List<PapSmearTemplate> GetByName(string keyword)
        {
            var queryable = GetQueryable();
            if (!string.IsNullOrEmpty(keyword))
            {
                queryable = queryable.Where(t => t.Name.Contains(keyword) || t.Code.Contains(keyword));
            }    
            return queryable.ToList();
        }

        public List<PapSmearTemplate> GetByName(SearchAndSortRequest request, out int total)
        {
            // The null-conditional call leaves name null for a missing keyword, and the next check
            // then skips the filter.
            string name = request.Keyword?.ToUpper();
            var queryable = GetQueryable();
            if (!string.IsNullOrEmpty(name))
            {
                queryable = queryable.Where(t => t.Name.ToUpper().Contains(name) || t.Code.ToUpper().Contains(name));
            }

            // Without both a field and a direction, the newest Id comes first.
            if (string.IsNullOrEmpty(request.SortField) || string.IsNullOrEmpty(request.SortDir))
            {
                queryable = queryable.OrderByDescending(t => t.Id);
            }
            else
            {
                // Any SortDir other than the exact string "asc" sorts descending.
                var asc = request.SortDir == "asc";

                switch (request.SortField)
                {
                    case "Name":
                        queryable = asc ? queryable.OrderBy(t => t.Name) : queryable.OrderByDescending(t => t.Name);
                        break;
                    case "Code":
                        queryable = asc ? queryable.OrderBy(t => t.Code) : queryable.OrderByDescending(t => t.Code);
                        break;

                    // Only Name and Code are sortable; any other field leaves the query in storage
                    // order.
                    default:
                        break;
                }
            }

            return GetPaginated(queryable, out total, request.Skip, request.Take);
        }
    }
}
