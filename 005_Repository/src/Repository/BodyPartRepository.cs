/*
 * Queries BodyPart records by exact name, by enabled state (Disable is false), or by a paged,
 * case-insensitive name search with optional sorting.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
	public class BodyPartRepository : GenericRepository<BodyPart>, IBodyPartRepository
	{
		private readonly IDatabaseContext _context;
		public BodyPartRepository(IDatabaseContext context) : base(context)
		{
			_context = context;
		}

		public BodyPart GetByName(string name)
		{
			return GetQueryable().Where(t => t.Name.Equals(name)).FirstOrDefault();
		}

		public List<BodyPart> GetEnable()
		{
			return GetQueryable().Where(t => t.Disable == false).ToList();
		}

		/// <summary>
		/// name must not be null, because it is upper-cased right away. The default order, newest
		/// id first, is used when either the sort field or the direction is missing. An unknown
		/// field leaves the query unsorted. Paging and the total come from GetPaginated.
		/// </summary>
		public List<BodyPart> SearchByName(string name, int take, int skip, out int total, string sortField, string sortDir )
		{
			name = name.ToUpper();
			var query = GetQueryable().Where(t => t.Name.ToUpper().Contains(name));
			if(string.IsNullOrEmpty(sortField) || string.IsNullOrEmpty(sortDir))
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
				}
			}

			return GetPaginated(query, out total, skip, take);
		}
	}
}
