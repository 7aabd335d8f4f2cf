/*
 * Repository for SystemConfig documents that offers only the GenericRepository operations over the
 * injected context.
 */
using Models;
using Repository.IRepository;

namespace Repository.Repository
{
    public class SystemConfigRepository : GenericRepository<SystemConfig>, ISystemConfigRepository
    {
        public SystemConfigRepository(IDatabaseContext context) : base(context)
        { }
    }
}
