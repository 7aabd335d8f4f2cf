/*
 * Looks up OTGroup documents by name through the queryable inherited from GenericRepository. The
 * exact-match lookup returns the first hit or null, and the case-insensitive substring search
 * hands its filter to GetPaginated for one page plus a total count.
 */
using Models;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Repository.Repository
{
    public class OTGroupRepository : GenericRepository<OTGroup>, IOTGroupRepository
    {
        public OTGroupRepository(IDatabaseContext context) : base(context)
        {
        }

        public OTGroup GetByName(string name)
        {
            return GetQueryable().Where(t => t.Name.Equals(name)).FirstOrDefault();
        }

        public List<OTGroup> SearchByName(string name, int take, int skip, out int total)
        {
            // Upper-casing the term once here lets it match the upper-cased Name in the query
            // below; a null name throws at this line.
            name = name.ToUpper();
            var queryable = GetQueryable().Where(t => t.Name.ToUpper().Contains(name));
            return GetPaginated(queryable, out total, skip, take);
        }
    }
}
