/*
 * Queries Biomarker records. GetQuery builds a query filtered by id and name and sorted from the
 * request, and GetListByFilter counts and pages it. GetByName finds an exact name match.
 */
using Models;
using Models.Request.Biomarker;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Extension;

namespace Repository.Repository
{
	public class BiomarkerRepository : GenericRepository<Biomarker>, IRepository.IBiomarkerRepository
	{
		public BiomarkerRepository(IDatabaseContext context) : base(context)
		{

		}

		/// <summary>
		/// The total counts every matching record before paging. A page size of 0 is rewritten on
		/// the filter itself as a single page holding all records (10000 when there are none).
		/// Otherwise page 3 with page size 20 skips 40 and takes 20.
		/// </summary>
		public List<Biomarker> GetListByFilter(BiomarkerFilterRequest filter, ref int total)
		{
			var query = GetQuery(filter);
			// Get total from query
			total = query.Count();

			// 0 pagesize mean will get all record
			if (filter.pageSize == 0)
			{
				filter.pageSize = total > 0 ? total : 10000;
				filter.page = 1;
			}
			// Get data
			return query.Skip((filter.page - 1) * filter.pageSize).Take(filter.pageSize).ToList();
		}

		public IMongoQueryable<Biomarker> GetQuery(BiomarkerFilterRequest request)
		{
			var query = GetQueryable();

			if (request.Id != null)
			{
				query = query.Where(en => en.Id == request.Id);
			}

			// The name filter matches a substring and ignores case, because both sides are
			// upper-cased.
			if (!request.Name.IsNullOrEmpty())
			{
				query = query.Where(t => t.Name.ToUpper().Contains(request.Name.ToUpper()));
			}

			string sortField = "";
			bool sortAscending = true;

			// Only the first sort entry is used. A dir of "asc" sorts ascending, and any other
			// value sorts descending.
			if (request.sort != null && request.sort.Length > 0)
			{
				sortField = request.sort[0].field;
				sortAscending = request.sort[0].dir == "asc";
			}

			// With no sort field, newest ids come first. A field other than Name or CreatedDate
			// leaves the query without any ordering.
			if (string.IsNullOrEmpty(sortField))
			{
				query = query.OrderByDescending(t => t.Id);
			}
			else
			{
				if (sortAscending)
				{
					switch (sortField)
					{
						case "Name":
							query = query.OrderBy(t => t.Name);
							break;
						case "CreatedDate":
							query = query.OrderBy(t => t.CreatedDate);
							break;
                        default:
                            break;
                    }
				}
				else
				{
					switch (sortField)
					{
						case "Name":
							query = query.OrderByDescending(t => t.Name);
							break;
						case "CreatedDate":
							query = query.OrderByDescending(t => t.CreatedDate);
							break;
                        default:
                            break;
                    }
				}

			}
			return query;
		}

		public Biomarker GetByName(string name)
		{
			return GetQueryable().Where(t => t.Name == name).FirstOrDefault();
		}
	}
}
