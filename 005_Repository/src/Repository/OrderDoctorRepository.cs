/*
 * Finds OrderDoctor records by exact HisCode or exact name and runs a paged name search that
 * ignores case. Each lookup filters the base repository's queryable, and the search adds an
 * ordering before passing the query to GetPaginated, which returns the page and sets total.
 */
using Repository.IRepository;
using Models;
using MongoDB.Driver.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Repository.Repository
{
    public class OrderDoctorRepository : GenericRepository<OrderDoctor>, IOrderDoctorRepository
    {
        public OrderDoctorRepository(IDatabaseContext context) : base(context)
        {
        }
        public OrderDoctor GetByHisCode(string code)
        {
            // Returns the first match, or null when no record has this code.
            return GetQueryable().Where(t => t.HisCode == code).FirstOrDefault();
        }

        public OrderDoctor GetByName(string name)
        {
            return GetQueryable().Where(t => t.Name == name).FirstOrDefault();
        }
        public List<OrderDoctor> SearchByName(string name, int take, int skip, out int total, string sortField, string sortDir)
        {
            // name must not be null here; an empty name matches every record, since every string
            // contains the empty string.
            name = name.ToUpper();
            var query = GetQueryable().Where(t => t.Name.ToUpper().Contains(name));

            if (string.IsNullOrEmpty(sortField) || string.IsNullOrEmpty(sortDir))
            {
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                // Only "asc" sorts ascending. If sortField or sortDir is missing, the order is
                // descending Id, and an unknown field adds no ordering.
                bool isASC = sortDir == "asc";
                switch (sortField)
                {
                    case "Name":
                        query = isASC ? query.OrderBy(t => t.Name) : query.OrderByDescending(t => t.Name);
                        break;
                    case "Id":
                        query = isASC ? query.OrderBy(t => t.Id) : query.OrderByDescending(t => t.Id);
                        break;
                    case "HisCode":
                        query = isASC ? query.OrderBy(t => t.HisCode) : query.OrderByDescending(t => t.HisCode);
                        break;
                    default:
                        break;
                }
            }


            return GetPaginated(query, out total, skip, take);
        }
    }
}
