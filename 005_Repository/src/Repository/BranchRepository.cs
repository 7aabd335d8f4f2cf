/*
 * Queries Branch records by exact name, by IsEnabled, or by a paged, case-insensitive name search
 * with no explicit sort order.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Repository.Repository
{
	public class BranchRepository : GenericRepository<Branch>, IRepository.IBranchRepository
	{
		public BranchRepository(IDatabaseContext context) : base(context)
		{
		}

		public Branch GetByName(string name)
		{
			return GetQueryable().Where(t => t.Name.Equals(name)).FirstOrDefault();
		}

		public List<Branch> GetEnable()
		{
			return GetQueryable().Where(t => t.IsEnabled == true).ToList();
		}

		/// <summary>
		/// name must not be null, because it is upper-cased before the Contains filter.
		/// </summary>
		public List<Branch> SearchByName(string name, int take, int skip, out int total)
		{
			name = name.ToUpper();
			var query = GetQueryable().Where(t => t.Name.ToUpper().Contains(name));
			return GetPaginated(query, out total, skip, take);
		}
	}
}
