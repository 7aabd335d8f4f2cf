/*
 * Stores upload-tool tokens and looks them up by connection id or by user. It can be built with an
 * injected context or from the MongoConnectionString and MongoDatabase app settings.
 */
using Models;
using System.Configuration;
using System.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
    /// <summary>
    /// UploadToolTokenRepository
    /// </summary>
    public class UploadToolTokenRepository : GenericRepository<UploadToolToken>, IUploadToolTokenRepository
    {
        /// <summary>
        /// Assigned only by the parameterless constructor; with the injected constructor it stays
        /// null.
        /// </summary>
        private readonly IDatabaseContext _context;

        /// <summary>
        /// constructor
        /// </summary>
        public UploadToolTokenRepository(IDatabaseContext context) : base(context)
        {

        }

        /// <summary>
        /// constructor
        /// </summary>
        public UploadToolTokenRepository()
        {
            // A missing app setting gives null from AppSettings, so the ToString call then throws
            // NullReferenceException.
            _context = new DatabaseContext(
             ConfigurationManager.AppSettings["MongoConnectionString"].ToString(),
             ConfigurationManager.AppSettings["MongoDatabase"].ToString());

            Database = _context.Database;
            // The parameterless constructor sets up the base collection itself, naming the
            // collection after the type, UploadToolToken.
            DbSet = Database.GetCollection<UploadToolToken>(typeof(UploadToolToken).Name);
        }

        /// <summary>
        /// GetByConnectionId
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public UploadToolToken GetByConnectionId(string connectionId)
        {
            // Returns null when no token has this connection id, and the first one when several
            // do.
            return GetQueryable()
                .Where(t => t.ConnectionId == connectionId).FirstOrDefault();
        }


        /// <summary>
        /// GetByUserId
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public UploadToolToken GetByUserId(string userId)
        {
            // Tokens whose IsValid is false are skipped, so a user whose tokens are all invalid
            // gets null.
            return GetQueryable()
               .Where(t => t.UserId == userId && t.IsValid)
               .FirstOrDefault();
        }
    }
}
