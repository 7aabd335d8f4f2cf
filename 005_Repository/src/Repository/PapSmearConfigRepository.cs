/*
 * Repository for PapSmearConfig documents, using only the GenericRepository operations.
 */
using Models;
using MongoDB.Driver;
using Repository.IRepository;

namespace Repository.Repository
{
    public class PapSmearConfigRepository : GenericRepository<PapSmearConfig>, IPapSmearConfigRepository
    {
        public PapSmearConfigRepository(IDatabaseContext context) : base(context)
        {
        }
    }
}
