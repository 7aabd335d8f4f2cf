/*
 * Observations fetched for a case study, either all of them or those matching a list of ids.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IObservationRepository : IRepository<Observation>
    {
        /// <summary>
        /// The id list comes first and the case-study id second.
        /// </summary>
        List<Observation> GetByCasestudyIdAndOTIds(List<string> ids, string casestudyId);
        List<Observation> GetByCasestudyId(string casestudyId);
    }
}
