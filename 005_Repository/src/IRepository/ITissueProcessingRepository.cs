using Models;
using System.Collections.Generic;

namespace Repository.IRepository
{
    /// <summary>
    /// Tissue processing. Unlike the others, this interface does not extend IRepository.
    /// </summary>
    public interface ITissueProcessingRepository
    {
        /// <summary>
        /// Records the user by id and full name on the batch that is returned.
        /// </summary>
        CassetteBatch AssignCassette(CassetteBatch batch, List<Cassette> cassettes, string userId, string userFullName);
        void DismissCassette(List<string> listCassetteIds);
    }
}
