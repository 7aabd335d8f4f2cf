/*
 * Storage codes requested from a user's last name, then cancelled or processed by that code.
 */
using Models;

namespace Repository.IRepository
{
    public interface IStorageCodeRequestRepository : IRepository<StorageCodeRequest>
    {
        string RequestStorageCode(string userLastname);
        void CancelStorageCode(string code);
        void ProcessStorageCode(string code);
    }
}
