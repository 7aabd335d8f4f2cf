/*
 * Repository for CommonInfo documents; it keeps the database context but relies on the inherited
 * generic operations.
 */
using Models;
using Repository.IRepository;
using Utilities;

namespace Repository.Repository
{
    public class CommonInfoRepository : GenericRepository<CommonInfo>, ICommonInfoRepository
    {
        private readonly IDatabaseContext _context;
        public CommonInfoRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }
    }
}
