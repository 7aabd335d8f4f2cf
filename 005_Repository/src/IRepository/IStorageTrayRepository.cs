using Models;
using Utilities;

namespace Repository.IRepository
{
    /// <summary>
    /// Storage trays and their slot counts.
    /// </summary>
    public interface IStorageTrayRepository : IRepository<StorageTray>
    {
        void CalcSlotStorage(Constants.PathologyObject pathologyObject);
    }
}
