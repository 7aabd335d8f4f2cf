/*
 * Fetches Observation records for one case study, either all of them or only those whose OTId is
 * in a given list, and loads every match into a list.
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
    public class ObservationRepository : GenericRepository<Observation>, IObservationRepository
    {
        public ObservationRepository(IDatabaseContext context) : base(context)
        {

        }
        public List<Observation> GetByCasestudyId(string casestudyId)
        {
            return GetQueryable().Where(t => t.CasestudyId == casestudyId).ToList();
        }

        public List<Observation> GetByCasestudyIdAndOTIds(List<string> ids, string casestudyId)
        {
            // ids.Contains becomes an in-list filter in the query, so an empty list matches
            // nothing.
            return GetQueryable().Where(t => t.CasestudyId == casestudyId && ids.Contains(t.OTId)).ToList();
        }
    }
}
