/*
 * Repository for OtherSystem documents with no queries of its own, only the GenericRepository
 * operations.
 */
using Models;
using MongoDB.Driver;
using Repository.IRepository;

namespace Repository.Repository
{
    public class OtherSystemRepository : GenericRepository<OtherSystem>, IOtherSystemRepository
    {
        private IDatabaseContext _context;
        public OtherSystemRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Builds its own context from the two strings and sets Database and DbSet directly, naming
        /// the collection "OtherSystem" after the type.
        /// </summary>
        public OtherSystemRepository(string MongoConnectionString, string MongoDatabase)
        {
            _context = new DatabaseContext(MongoConnectionString, MongoDatabase);
            Database = _context.Database;
            DbSet = Database.GetCollection<OtherSystem>(typeof(OtherSystem).Name);
        }
    }
}
