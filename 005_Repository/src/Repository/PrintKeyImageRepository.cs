/*
 * Stores PrintKeyImage documents and looks them up by case study, and by case study plus key
 * image. Three constructors create the context: one is injected, one reads app settings and one
 * takes explicit connection strings.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Repository.Repository
{
    public class PrintKeyImageRepository : GenericRepository<PrintKeyImage>, IPrintKeyImageRepository
    {
        private IDatabaseContext _context;

        /// <summary>
        /// The logger is registered under the SlideRepository type, so its entries appear under
        /// that name.
        /// </summary>
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SlideRepository));
        public PrintKeyImageRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }
        /// <summary>
        /// Reads MongoConnectionString and MongoDatabase from app settings and names the collection
        /// after the type; if either key is missing, ToString throws.
        /// </summary>
        public PrintKeyImageRepository()
        {
            _context = new DatabaseContext(ConfigurationManager.AppSettings["MongoConnectionString"].ToString(), ConfigurationManager.AppSettings["MongoDatabase"].ToString());
            Database = _context.Database;
            DbSet = Database.GetCollection<PrintKeyImage>(typeof(PrintKeyImage).Name);
        }

        /// <summary>
        /// Same setup as the app-settings constructor, but the caller supplies the connection
        /// string and the database name.
        /// </summary>
        public PrintKeyImageRepository(string MongoConnectionString, string MongoDatabase)
        {
            _context = new DatabaseContext(MongoConnectionString, MongoDatabase);
            Database = _context.Database;
            DbSet = Database.GetCollection<PrintKeyImage>(typeof(PrintKeyImage).Name);
        }

        public List<PrintKeyImage> GetByCaseStudyId(string casestudyId)
        {
            return GetQueryable().Where(t => t.CaseStudyId == casestudyId).ToList();
        }
        /// <summary>
        /// Returns the first entry that matches both ids, or null.
        /// </summary>
        public PrintKeyImage GetByCaseStudyIdAndKeyImage(string caseStudyId, string keyImageId)
        {
            return GetQueryable().Where(t => t.CaseStudyId == caseStudyId && t.KeyImageId == keyImageId).FirstOrDefault();
        }
    }

}
