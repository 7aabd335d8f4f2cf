/*
 * Repository for PrintTemplate documents, using only the GenericRepository operations.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
    public class PrintTemplateRepository : GenericRepository<PrintTemplate>, IPrintTemplateRepository
    {
        private readonly IDatabaseContext _context;
        public PrintTemplateRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

    }
}
