/*
 * Looks up Technician documents by HisCode or by exact name, and runs a paged, case-insensitive
 * name search with optional sorting. Every query starts from GetQueryable in GenericRepository,
 * and GetPaginated returns the page together with the total count.
 */
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using Repository.IRepository;

namespace Repository.Repository
{
    public class TechnicianRepository : GenericRepository<Technician>, ITechnicianRepository
    {
        public TechnicianRepository(IDatabaseContext context) : base(context)
        { }

        public Technician GetByHisCode(string code)
        {
            // Returns the first match, or null when no technician has this HisCode; duplicate
            // codes are not detected.
            return GetQueryable().Where(t => t.HisCode == code).FirstOrDefault();
        }

        public Technician GetByName(string name)
        {
            return GetQueryable().Where(t => t.Name == name).FirstOrDefault();
        }

        public List<Technician> SearchByName(string name, int take, int skip, ref int total, string sortField, string sortDir)
        {
            // Both sides are uppercased so the Contains match ignores case, e.g. "an" matches the
            // name "Tran".
            name = name.ToUpper();
            var query = GetQueryable().Where(t => t.Name.ToUpper().Contains(name));

            if (!string.IsNullOrEmpty(sortField) && !string.IsNullOrEmpty(sortDir))
            {
                // Any sortDir other than "asc" sorts descending, and a sortField other than Name
                // or HisCode leaves the query unsorted.
                bool asc = sortDir == "asc";
                switch (sortField)
                {
                    case "Name":
                        if (asc) query = query.OrderBy(t => t.Name);
                        else query = query.OrderByDescending(t => t.Name);
                        break;
                    case "HisCode":
                        if (asc) query = query.OrderBy(t => t.HisCode);
                        else query = query.OrderByDescending(t => t.HisCode);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // When either sort argument is missing, results are ordered by Id, descending.
                query = query.OrderByDescending(t => t.Id);
            }

            // GetPaginated fills total through its out parameter and returns the page for skip and
            // take.
            return GetPaginated(query, out total, skip, take);
        }
    }
}
