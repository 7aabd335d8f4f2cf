/*
 * Reads label documents through the generic base repository. One query lists the labels not marked
 * disabled. The other searches names by substring, sorts on a whitelisted field chosen by the
 * caller, and hands the sorted query to the base GetPaginated. GetPaginated returns one page and
 * reports the match count through total.
 */
using Models;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;
using System.Linq.Expressions;
using MongoDB.Driver.Linq;

namespace Repository.Repository
{
    public class LabelRepository : GenericRepository<Label>, ILabelRepository
    {
        public LabelRepository(IDatabaseContext context) : base(context)
        {
        }

        public List<Label> GetEnable()
        {
            // Any label whose Disable is anything other than true counts as enabled.
            return GetQueryable().Where(t => t.Disable != true).ToList();
        }

        public List<Label> SearchByName(string name, int take, int skip, ref int total, string sortField, string sortDir)
        {
            // The name is uppercased on both sides, so the search ignores case. An empty name
            // matches every label, and a null name throws here.
            name = name.ToUpper();
            var query = GetQueryable().Where(t => t.Name.ToUpper().Contains(name));

            //sort
            if (string.IsNullOrEmpty(sortField) || string.IsNullOrEmpty(sortDir))
            {
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                var asc = sortDir == "asc";

                switch (sortField)
                {
                    case "Name":
                        query = asc ? query.OrderBy(t => t.Name) : query.OrderByDescending(t => t.Name);
                        break;
                    case "Disable":
                        query = asc ? query.OrderBy(t => t.Disable) : query.OrderByDescending(t => t.Disable);
                        break;
                    case "Priority":
                        query = asc ? query.OrderBy(t => t.Priority) : query.OrderByDescending(t => t.Priority);
                        break;
                    case "Color":
                        query = asc ? query.OrderBy(t => t.Color) : query.OrderByDescending(t => t.Color);
                        break;
                    // A sort field other than Name, Disable, Priority or Color leaves the query
                    // unsorted.
                    default:
                        break;
                }
            }

            // Skip and take are passed straight through. Total is filled by GetPaginated from the
            // filtered query.
            return GetPaginated(query, out total, skip, take);
        }
    }
}
