/*
 * Repository for PapSmearOTGroup documents, with one extra query that lists every group linked to
 * a template.
 */
using Models;
using MongoDB.Driver;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;

namespace Repository.Repository
{
    public class PapSmearOTGroupRepository : GenericRepository<PapSmearOTGroup>, IPapSmearOTGroupRepository
    {
        public PapSmearOTGroupRepository(IDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns every group whose PapSmearTemplateId equals id, or an empty list when none
        /// match.
        /// </summary>
        public List<PapSmearOTGroup> GetByTemplateId(string id)
        {
            return GetQueryable().Where(t => t.PapSmearTemplateId == id).ToList();
        }
    }
}
