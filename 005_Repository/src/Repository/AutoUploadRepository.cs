/*
 * Stores auto-upload objects and looks one up by connection id or by user id. Each lookup returns
 * the first match, or the default value when nothing matches.
 */
using Repository.IRepository;
using MongoDB.Driver;

namespace Repository.Repository
{
	public class AutoUploadRepository : GenericRepository<Models.AutoUploadObject>, IAutoUploadRepository
	{
		private readonly IDatabaseContext _context;
		public AutoUploadRepository(IDatabaseContext context) : base(context)
		{
			_context = context;
		}

		public Models.AutoUploadObject GetObjectByConnectionId(string ConnectionId)
        {
			var builder = Builders<Models.AutoUploadObject>.Filter;
			var filter = builder.Eq(t => t.ConnectionId, ConnectionId) ;
			return FilterFirstOrDefault(filter);
        }
		public Models.AutoUploadObject GetObjectByUserId(string userId)
        {
			var builder = Builders<Models.AutoUploadObject>.Filter;
			var filter = builder.Eq(t => t.UserId, userId);
			return FilterFirstOrDefault(filter);
        }
	}
}
