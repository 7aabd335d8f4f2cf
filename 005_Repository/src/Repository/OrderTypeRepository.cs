/*
 * Queries and caches OrderType documents. Search filters by keyword, orders by a whitelisted field
 * and pages through GetPaginated. IsExistedName checks that a name or code is unique.
 * GetAllOrderType loads the whole collection under the "AllOrderTypes" cache attribute, and
 * GetName and GetByCode search that in-memory list instead of querying the collection.
 */
using Models;
using Models.Request;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Caching;

namespace Repository.Repository
{
    public class OrderTypeRepository : GenericRepository<OrderType>, IOrderTypeRepository
    {
        private readonly IDatabaseContext _context;
        public OrderTypeRepository(IDatabaseContext context) : base(context) 
        {
            _context = context;
        }

        public List<OrderType> Search(GetListOrderTypeRequest request, out int total)
        {
            // The keyword match ignores case because both sides are upper-cased, so "abc" matches
            // a Name of "xABCy".
            var queryable = GetQueryable().Where(t => t.Name.ToUpper().Contains(request.Keyword.ToUpper()));

            // Without both a field and a direction, the newest Id comes first.
            if (string.IsNullOrEmpty(request.SortField) || string.IsNullOrEmpty(request.SortDir))
            {
                queryable = queryable.OrderByDescending(t => t.Id);
            }
            else
            {
                // Any SortDir other than the exact string "asc" sorts descending, including "ASC".
                var asc = request.SortDir == "asc";

                switch (request.SortField)
                {
                    case "Name":
                        queryable = asc ? queryable.OrderBy(t => t.Name) : queryable.OrderByDescending(t => t.Name);
                        break;
                    case "Id":
                        queryable = asc ? queryable.OrderBy(t => t.Id) : queryable.OrderByDescending(t => t.Id);
                        break;

                    // Only Name and Id are sortable; any other field leaves the query in storage
                    // order.
                    default:
                        break;
                }
            }

            return GetPaginated(queryable, out total, request.Skip, request.Take);
        }

        /// <summary>
        /// Returns true when any document shares the name or the code. On update, the document with
        /// orderTypeId is excluded so that an order type does not collide with itself.
        /// </summary>
        public bool IsExistedName(string orderTypeName, string orderTypeCode, string orderTypeId, bool isUpdate)
        {
            var queryable = GetQueryable().Where(t => t.Name == orderTypeName || t.Code == orderTypeCode);
            if(isUpdate)
            {
                queryable = queryable.Where(t => t.Id != orderTypeId);
            }    
            return queryable.FirstOrDefault() != null;
        }

        /// <summary>
        /// The attribute asks for the full list to be cached for 1440 minutes, which is one day.
        /// </summary>
        [Cacheable(CacheName = "AllOrderTypes", Type = typeof(List<OrderType>), DurationMinutes = 1440)]
        public List<OrderType> GetAllOrderType()
        {
            return GetAll().ToList();
        }

        /// <summary>
        /// Carries the eviction attribute for the same cache name, then returns the list that
        /// GetAllOrderType loads.
        /// </summary>
        [CacheEvict(CacheName = "AllOrderTypes")]
        public List<OrderType> ResetCache()
        {
            return GetAllOrderType();
        }

        /// <summary>
        /// Searches the list from GetAllOrderType by Id and returns null when no entry matches.
        /// </summary>
        public string GetName(string id)
        {
            var ot = this.GetAllOrderType().FirstOrDefault(en => en.Id == id);
            return ot?.Name;
        }

        public OrderType GetByCode(string code)
        {
            // An empty or null code returns null before the list is loaded.
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            return this.GetAllOrderType().FirstOrDefault(en => en.Code == code);
        }
    }
}
