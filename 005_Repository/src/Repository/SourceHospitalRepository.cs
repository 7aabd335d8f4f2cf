/*
 * Looks up source hospitals through the generic repository in two ways. One is an exact name
 * match. The other is a case-insensitive substring search that is sorted and then paged by the
 * base class's GetPaginated, which also reports the total number of matches through the out
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver.Linq;
using Utilities;
using System.Linq.Expressions;
using Repository.IRepository;
using MongoDB.Driver;
using Models;
using MongoDB.Bson;
using Microsoft.Extensions.Options;

namespace Repository.Repository
{
    public class SourceHospitalRepository : GenericRepository<SourceHospital>, ISourceHospitalRepository
    {
        public SourceHospitalRepository(IDatabaseContext context) : base(context)
        {
        }
        public SourceHospital GetByName(string name)
        {
            // The comparison is an exact, case-sensitive match, and FirstOrDefault yields null
            // when no hospital has that name.
            return GetQueryable().Where(t => t.Name == name).FirstOrDefault();
        }
        public List<SourceHospital> SearchByName(string name, int take, int skip, out int total, string sortField, string sortDir)
        {
            // Upper-casing both the search text and the stored name makes Contains
            // case-insensitive. A null name throws here before any query runs.
            name = name.ToUpper();
            var queryable = GetQueryable().Where(t => t.Name.ToUpper().Contains(name));
            if (string.IsNullOrEmpty(sortField) || string.IsNullOrEmpty(sortDir))
            {
                // Without both a sort field and a direction, results fall back to descending Id
                // order.
                queryable = queryable.OrderByDescending(t => t.Id);
            }
            else
            {
                // Any field other than "Name" or "Address" leaves the query unsorted. Any
                // direction other than exactly "asc" sorts descending, so "ASC" gives descending
                // order.
                switch (sortField)
                {
                    case "Name":
                        queryable = sortDir == "asc" ? queryable.OrderBy(t => t.Name) : queryable.OrderByDescending(t => t.Name);
                        break;
                    case "Address":
                        queryable = sortDir == "asc" ? queryable.OrderBy(t => t.Address) : queryable.OrderByDescending(t => t.Address);
                        break;
                }
            }
            // GetPaginated receives skip before take, the reverse of this method's own parameter
            // order.
            return GetPaginated(queryable, out total, skip
                , take);;
        }
    }
}
