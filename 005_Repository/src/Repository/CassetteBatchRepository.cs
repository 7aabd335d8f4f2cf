/*
 * Builds, looks up and lists cassette batches stored in MongoDB. CreateCassetteBatch numbers a new
 * batch from the highest NumOrder already used that day for the same technique. GetListByFilter
 * pages the query that GetQuery builds from a filter request.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using static Utilities.Constants;

namespace Repository.Repository
{
    public class CassetteBatchRepository : GenericRepository<CassetteBatch>, ICassetteBatchRepository
    {
        private readonly IDatabaseContext _context;
        public CassetteBatchRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns the first batch whose CassettesIds array contains the given id, or null when no
        /// batch holds it.
        /// </summary>
        public CassetteBatch GetByCassetteId(string cassetteId)
        {
            return _context.CassetteBatchs.Find(Builders<CassetteBatch>.Filter.AnyEq(en => en.CassettesIds, cassetteId)).FirstOrDefault();
        }

        public CassetteBatch CreateCassetteBatch(int offset, PathologyTechnique pathologyTechnique, List<string> cassettesIds = null)
        {
            // The offset is in minutes and is divided by 60 to give hours; with an offset of 420
            // the window is the current local day (UTC+7), from its midnight, in UTC, for 24
            // hours.
            DateTime startTime = DateTime.UtcNow.AddHours(offset / 60d).Date.AddHours(-offset / 60d);
            // The window is half-open, from the local midnight to the next one, so a batch created
            // exactly at the next midnight counts toward the next day.
            DateTime endTime = startTime.AddDays(1);

            // Takes the highest NumOrder among batches of this technique created in the window;
            // FirstOrDefault yields 0 when there are none, so the first batch of a day gets 1.
            // Existing orders 1, 2 and 3 give a new order of 4.
            var maxNumOrder = DbSet.AsQueryable().Where(en => en.CreatedDate >= startTime && en.CreatedDate < endTime
                                    && en.PathologyTechnique == pathologyTechnique).Select(en => en.NumOrder).OrderByDescending(en => en).FirstOrDefault();
            // The batch is built in memory only; it gets an id here but is not inserted, so saving
            // it is left to the caller.
            var result = new CassetteBatch();
            result.NumOrder = maxNumOrder + 1;
            result.PathologyTechnique = pathologyTechnique;
            result.CassettesIds = cassettesIds == null ? new List<string>() : cassettesIds;
            // The code is the creation date as six digits (yyMMdd), a dot, then the day's order
            // number, so the fourth batch of a day ends in ".4".
            result.Code = result.CreatedDate.ToString("yyMMdd") + "." + result.NumOrder.ToString();
            result.SetNewId();
            return result;
        }

        /// <summary>
        /// Counts the full filtered result into total before paging. A pageSize of 0 means
        /// everything on one page: pageSize becomes total, or 10000 when nothing matched, and page
        /// becomes 1. The request object is changed by this. Page 3 with pageSize 20 skips 40 rows.
        /// </summary>
        public List<CassetteBatch> GetListByFilter(Models.Request.CassetteBatch.CassetteBatchFilterRequest filter, ref int total)
        {
            var query = GetQuery(filter);
            total = query.Count();
            if (filter.pageSize == 0)
            {
                filter.pageSize = total > 0 ? total : 10000;
                filter.page = 1;
            }
            return query.Skip((filter.page - 1) * filter.pageSize).Take(filter.pageSize).ToList();
        }
        /// <summary>
        /// Filters by technique when one is given and sorts only by the first sort entry. Any dir
        /// other than exactly "asc" sorts descending. With no sort field, rows come newest id
        /// first. "Name" sorts by PathologyTechnique. An unknown field leaves the query unordered.
        /// </summary>
        public IMongoQueryable<CassetteBatch> GetQuery(Models.Request.CassetteBatch.CassetteBatchFilterRequest request)
        {
            var result = GetQueryable();
            if (request.PathologyTechnique != null)
            {
                result = result.Where(en => en.PathologyTechnique == request.PathologyTechnique);
            }
            var sortBy = "";
            var sortAscending = true;
            if (request.sort != null && request.sort.Length > 0)
            {
                sortBy = request.sort[0].field;
                sortAscending = request.sort[0].dir == "asc";
            }
            if (string.IsNullOrEmpty(sortBy))
            {
                result = result.OrderByDescending(t => t.Id);
            }
            else if (sortAscending)
            {
                switch (sortBy)
                {
                    case "Name":
                        result = result.OrderBy(t => t.PathologyTechnique);
                        break;
                    case "CreatedDate":
                        result = result.OrderBy(t => t.CreatedDate);
                        break;
                }
            }
            else
            {
                switch (sortBy)
                {
                    case "Name":
                        result = result.OrderByDescending(t => t.PathologyTechnique);
                        break;
                    case "CreatedDate":
                        result = result.OrderByDescending(t => t.CreatedDate);
                        break;
                }
            }
            return result;
        }

    }
}
