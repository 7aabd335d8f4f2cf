/*
 * Looks up MarkType records by name and runs a paged search over Name and Code that ignores case.
 * Both methods start from the base repository's GetQueryable and add filters and ordering to the
 * Mongo LINQ query, so the database does the work. The search hands the finished query to
 * GetPaginated, which also fills the caller's total.
 */
using Repository.IRepository;
using Models;
using MongoDB.Driver.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Utilities;

namespace Repository.Repository
{
    public class MarkTypeRepository : GenericRepository<MarkType>, IMarkTypeRepository
    {
        public MarkTypeRepository(IDatabaseContext context) : base(context)
        {
        }

        public MarkType GetByNameAndId(string id, string name)
        {
            // When id is a real id, the record with that id is left out, so the result is some
            // other MarkType with exactly the same name; otherwise any record with that name
            // counts.
            if (id != Constants.OBJECT_ID_EMPTY)
            {
                return GetQueryable().Where(t => t.Name == name && t.Id != id).FirstOrDefault();
            }
            else
            {
                return GetQueryable().Where(t => t.Name == name).FirstOrDefault();
            }
        }

        public List<MarkType> SearchByName(string name, int take, int skip, ref int total, string sortField, string sortDir)
        {
            // A null name stays null and skips the filter below; both sides are upper-cased so
            // "ab" finds a Code of "AB1".
            name = name?.ToUpper();
            var query = GetQueryable();
            if (!string.IsNullOrEmpty(name))
            {
                query = query.Where(t => t.Name.ToUpper().Contains(name) || t.Code.ToUpper().Contains(name));
            }

            // Only "asc" sorts ascending and any other sortDir sorts descending; an unknown
            // sortField adds no ordering, and a missing field or direction falls back to
            // descending Id.
            if (string.IsNullOrEmpty(sortField) || string.IsNullOrEmpty(sortDir))
            {
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                bool isASC = sortDir == "asc";
                switch (sortField)
                {
                    case "Name":
                        query = isASC ? query.OrderBy(t => t.Name) : query.OrderByDescending(t => t.Name);
                        break;
                    case "Code":
                        query = isASC ? query.OrderBy(t => t.Code) : query.OrderByDescending(t => t.Code);
                        break;
                    default:
                        break;
                }
            }


            return GetPaginated(query, out total, skip, take);
        }
    }
}
