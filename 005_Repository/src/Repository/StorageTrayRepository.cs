/*
 * Repository for StorageTray documents, built on GenericRepository over the injected database
 * context.
 */
using Models;
using Models.Common;
using Repository.IRepository;
using Utilities;
using static Utilities.Constants;

namespace Repository.Repository
{
    public class StorageTrayRepository : GenericRepository<StorageTray>, IStorageTrayRepository
    {
        public StorageTrayRepository(IDatabaseContext context) : base(context)
        {
        }

        public void CalcSlotStorage(PathologyObject pathologyObject)
        {
        }
    }
}
