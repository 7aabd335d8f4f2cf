/*
 * Contract for embedding-session storage, which opens a session on a cassette batch and later
 * completes it.
 */
using Models;

namespace Repository.IRepository
{
    public interface IEmbeddingRepository:IRepository<EmbeddingSession>
    {
        void StartSession(CassetteBatch batchId, string currentUserId, string currentUserFullname);
        void CompleteEmbedding(EmbeddingSession session, CassetteBatch batch);

    }
}
