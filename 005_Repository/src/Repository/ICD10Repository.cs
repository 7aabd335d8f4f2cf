/*
 * Queries ICD10 code documents for list screens. GetQuery builds an unexecuted queryable from the
 * request's Id, Name and first sort entry. GetListByFilter counts that query and then applies page
 * and pageSize to it. A page size of zero means the caller wants every row, and the request object
 * is changed to match.
 */
using Models;
using Models.Request.ICD10;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Utilities.Extension;

namespace Repository.Repository
{
    public class ICD10Repository : GenericRepository<ICD10>, IICD10Repository
    {
        public ICD10Repository(IDatabaseContext context) : base(context)
        {
        }

        public List<ICD10> GetListByFilter(ICD10FilterRequest filter, ref int total)
        {
            var query = GetQuery(filter);
            // The total is taken before paging, so it covers every match.
            total = query.Count();

            // When pageSize is 0, the page size becomes the total and the page becomes 1, so all
            // rows come back in one page. When there are no matches, 10000 is used instead of 0.
            // These values are written back into the caller's filter object.
            if (filter.pageSize == 0)
            {
                filter.pageSize = total > 0 ? total : 10000;
                filter.page = 1;
            }

            // For example, page 3 with pageSize 20 skips 40 rows and takes the next 20.
            return query.Skip((filter.page - 1) * filter.pageSize).Take(filter.pageSize).ToList();
        }

        public IMongoQueryable<ICD10> GetQuery(ICD10FilterRequest request)
        {
            var result = GetQueryable();
            if (request.Id != null)
            {
                result = result.Where(en => en.Id == request.Id);
            }
            // The Name match uppercases both sides, so it ignores case and matches anywhere in the
            // name.
            if (!request.Name.IsNullOrEmpty())
            {
                result = result.Where(t => t.Name.ToUpper().Contains(request.Name.ToUpper()));
            }

            string field = "";
            bool isSortASC = true;

            // Only the first sort entry is used. Its direction counts as ascending only when it is
            // exactly "asc".
            if (request.sort != null && request.sort.Count() > 0)
            {
                field = request.sort[0].field;
                isSortASC = request.sort[0].dir == "asc";
            }
            if (string.IsNullOrEmpty(field))
            {
                // With no sort field, results are ordered by descending Id.
                result = result.OrderByDescending(t => t.Id);
            }
            else
            {

                if (isSortASC)
                {
                    switch (field)
                    {
                        case nameof(ICD10.Name):
                            result = result.OrderBy(t => t.Name);
                            break;
                        case nameof(ICD10.CreatedDate):
                            result = result.OrderBy(t => t.CreatedDate);
                            break;
                        // A field other than Name or CreatedDate leaves the result unsorted. The
                        // same holds in the descending branch below.
                        default:
                            break;
                    }
                }
                else
                {
                    switch (field)
                    {
                        case nameof(ICD10.Name):
                            result = result.OrderByDescending(t => t.Name);
                            break;
                        case nameof(ICD10.CreatedDate):
                            result = result.OrderByDescending(t => t.CreatedDate);
                            break;
                        default:
                            break;
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// The name must match exactly and case-sensitively. The first match or null is returned.
        /// </summary>
        public ICD10 GetByName(string name)
        {
            return GetQueryable().Where(t => t.Name == name).FirstOrDefault();
        }
    }
}
