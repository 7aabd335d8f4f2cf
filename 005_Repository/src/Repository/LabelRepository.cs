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
            // Disable may be null, and null counts as enabled.
            return GetQueryable().Where(t => t.Disable != true).ToList();
        }

        /// <summary>
        /// name must not be null; it is upper-cased for a case-insensitive substring match.
        /// </summary>
        public List<Label> SearchByName(string name, int take, int skip, ref int total, string sortField, string sortDir)
        {
            name = name.ToUpper();
            var data = GetQueryable().Where(t => t.Name.ToUpper().Contains(name));

            //sort
            if (string.IsNullOrEmpty(sortField) || string.IsNullOrEmpty(sortDir))
            {
                data = data.OrderByDescending(t => t.Id);
            }
            else
            {
                var asc = sortDir == "asc";

                switch (sortField)
                {
                    case "Name":
                        data = asc ? data.OrderBy(t => t.Name) : data.OrderByDescending(t => t.Name);
                        break;
                    case "Disable":
                        data = asc ? data.OrderBy(t => t.Disable) : data.OrderByDescending(t => t.Disable);
                        break;
                    case "Priority":
                        data = asc ? data.OrderBy(t => t.Priority) : data.OrderByDescending(t => t.Priority);
                        break;
                    case "Color":
                        data = asc ? data.OrderBy(t => t.Color) : data.OrderByDescending(t => t.Color);
                        break;
                    default:
                        break;
                }
            }

            return GetPaginated(data, out total, skip, take);
        }
    }
}
