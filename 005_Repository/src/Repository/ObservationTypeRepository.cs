/*
 * Queries ObservationType records by group, by keyword, and through a paged search with optional
 * enabled-state filtering and sorting. The GetQueryable override at the end narrows every query in
 * the class to records not marked deleted and not flagged as a group, unless a method calls
 * base.GetQueryable directly. The paged search builds one Mongo LINQ query step by step and hands
 * it to GetPaginated, which also sets the caller's total.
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
    public class ObservationTypeRepository : GenericRepository<ObservationType>, IObservationTypeRepository
    {
        public ObservationTypeRepository(IDatabaseContext context) : base(context)
        {
        }

        public List<ObservationType> GetByOtGroupId(string otGroupId)
        {
            return GetQueryable().Where(t => t.OTGroupId == otGroupId).ToList();
        }

        public List<ObservationType> GetByOtGroupIds(List<string> otGroupIds)
        {
            // Matches records whose OTGroupId is any of the given ids; an empty list matches none.
            return GetQueryable().Where(t => otGroupIds.Contains(t.OTGroupId)).ToList();
        }

        public List<ObservationType> Search(string name, int take, int skip, ref int total, string sortField, string sortDir, bool? isEnable, bool? all)
        {
            name = name?.ToLower();
            var query = GetQueryable();
            // With all set to true the query restarts from the base queryable, so the deleted and
            // group filters of the override below no longer apply.
            if (all.HasValue && all.Value)
            {
                query = base.GetQueryable();
            }
            if (isEnable.HasValue)
            {
                // isEnable true keeps records with IsDisabled false, and false keeps only disabled
                // ones; null applies no filter.
                query = query.Where(t => t.IsDisabled == !isEnable);
            }
            if (!string.IsNullOrEmpty(name))
            {
                query = query.Where(t => t.CodeOT.ToLower().Contains(name) || t.Name.ToLower().Contains(name));
            }

            if (string.IsNullOrEmpty(sortField) || string.IsNullOrEmpty(sortDir))
            {
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                // Any direction other than "asc" means descending, and an unknown sortField leaves
                // the query without an ordering.
                bool isASC = sortDir == "asc";
                switch (sortField)
                {
                    case "Name":
                        query = isASC ? query.OrderBy(t => t.Name) : query.OrderByDescending(t => t.Name);
                        break;
                    case "CodeSystemName":
                        query = isASC ? query.OrderBy(t => t.CodeSystemName) : query.OrderByDescending(t => t.CodeSystemName);
                        break;
                    case "CodeOT":
                        query = isASC ? query.OrderBy(t => t.CodeOT) : query.OrderByDescending(t => t.CodeOT);
                        break;
                    case "DataType":
                        query = isASC ? query.OrderBy(t => t.DataType) : query.OrderByDescending(t => t.DataType);
                        break;
                    case "CreatorName":
                        query = isASC ? query.OrderBy(t => t.CreatorName) : query.OrderByDescending(t => t.CreatorName);
                        break;
                    case "CreatedDate":
                        query = isASC ? query.OrderBy(t => t.CreatedDate) : query.OrderByDescending(t => t.CreatedDate);
                        break;
                    case "IsDisabled":
                        query = isASC ? query.OrderBy(t => t.IsDisabled) : query.OrderByDescending(t => t.IsDisabled);
                        break;
                    default:
                        break;
                }
            }


            return GetPaginated(query, out total, skip, take);
        }

        public List<ObservationType> Search(string keyword)
        {
            // Unlike the paged search, keyword must not be null here, and every match is returned
            // without paging.
            keyword = keyword.ToLower();
            return GetQueryable().Where(t => t.CodeOT.ToLower().Contains(keyword) || t.Name.ToLower().Contains(keyword)).ToList();
        }

        public override IMongoQueryable<ObservationType> GetQueryable()
        {
            return base.GetQueryable().Where(t => t.IsDeleted == false && t.IsOTGroup == false);
        }
    }
}
