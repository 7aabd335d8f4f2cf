/*
 * Tissue processing sessions on the generic repository. Cassettes are assigned to or dismissed
 * from a batch, and a session can be started, cancelled, run and completed. StartSession and
 * StartTissueProcessing take a request plus the user's id and full name. CancelSession and
 * CompleteTissueProcessing take the existing session and its CassetteBatch.
 */
using Models;
using Models.Request.TissueProcessing;
using Models.Response.TissueProcessing;
using System.Collections.Generic;

namespace Repository.IRepository
{
    /// <summary>
    /// Tissue processing sessions, each over one cassette batch.
    /// </summary>
    public interface ITissueProcessingRepository : IRepository<TissueProcessingData>
    {
        /// <summary>
        /// Returns a CassetteBatch, given a batch, the cassettes and the acting user.
        /// </summary>
        CassetteBatch AssignCassette(CassetteBatch batch, List<Cassette> cassettes, string userId, string userFullName);
        /// <summary>
        /// Takes only cassette ids, with no batch or user.
        /// </summary>
        void DismissCassette(List<string> listCassetteIds);
        StartTissueProcessingSessionResponse StartSession(StartTissueProcessingSessionRequest request, string userId, string userFullName);
        /// <summary>
        /// Takes a user id but no user name.
        /// </summary>
        void CancelSession(TissueProcessingData session, CassetteBatch batch, string userId);
        void StartTissueProcessing(StartTissueProcessingRequest request, string userId, string userFullName);
        void CompleteTissueProcessing(TissueProcessingData session, CassetteBatch batch);
    }
}
