/*
 * Repository for CassetteSlideWaitTray documents that adds nothing to the generic CRUD and query
 * methods it inherits.
 */
using Models;
using Repository.IRepository;

namespace Repository.Repository
{
    public class CassetteSlideWaitTrayRepository : GenericRepository<CassetteSlideWaitTray>, ICassetteSlideWaitTrayRepository
    {
        public CassetteSlideWaitTrayRepository(IDatabaseContext context) : base(context)
        {
        }
    }
}
