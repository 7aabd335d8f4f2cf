/*
 * Stores Firebase device tokens per user and finds them by token, by user, or by both. It has two
 * constructors, and each builds its own DatabaseContext.
 */
using log4net;
using Microsoft.Extensions.Options;
using Models;
using MongoDB.Driver;
using Utilities.Exceptions;
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
    /// <summary>
    /// UserFirebaseToken Repository
    /// </summary>
    public class UserFirebaseTokenRepository : GenericRepository<UserFirebaseToken>, IUserFirebaseTokenRepository
    {
        /// <summary>
        /// mongo database
        /// </summary>
        private readonly DatabaseContext _context;

        private readonly ILog log = LogManager.GetLogger(typeof(TemplateRepository));

        public UserFirebaseTokenRepository(IOptions<AppSettings> setting, IDatabaseContext context) : base(context)
        {
            // The injected context only feeds the base class; the _context field is a new
            // DatabaseContext built from the settings.
            _context = new DatabaseContext(setting);
        }

        /// <summary>
        /// Builds the context from explicit connection values and wires up the base collection,
        /// named UserFirebaseToken, itself.
        /// </summary>
        public UserFirebaseTokenRepository(string MongoConnectionString, string MongoDatabase)
        {

            _context = new DatabaseContext(
                MongoConnectionString,
                MongoDatabase);

            Database = _context.Database;
            DbSet = Database.GetCollection<UserFirebaseToken>("UserFirebaseToken");
        }

        public UserFirebaseToken GetByToken(string token)
        {
            // Matches on the token alone, so if several users share a token, whichever the query
            // returns first is used.
            return GetQueryable().Where(t => t.Token == token).FirstOrDefault();
        }

        /// <summary>
        /// GetByUserAndToken
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public UserFirebaseToken GetByUserAndToken(string userId, string token)
        {
            // Null unless the token belongs to this user.
            return GetQueryable().Where(t => t.Token == token && t.UserId == userId).FirstOrDefault();

        }

        /// <summary>
        /// GetByUserId
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<UserFirebaseToken> GetByUserId(string userId)
        {
            // A user can have several tokens, so all are returned; an empty list means there are
            // none.
            return GetQueryable().Where(t => t.UserId == userId).ToList();
        }

    }
}
