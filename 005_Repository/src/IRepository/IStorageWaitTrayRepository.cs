/*
 * Places a specimen on the storage wait tray.
 */
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IStorageWaitTrayRepository : IRepository<StorageWaitTray>
    {
        void SetSpecimenOnWait(Specimen specimen);
    }
}
