/*
 * Returns the report configuration stored for a user, taking the first match. When none exists it
 * builds one with ReportConfig(UserId, true), stores it through the inherited Add and returns it,
 * so the lookup never yields null.
 */
using System.Linq;
using Repository.IRepository;
using Models;


namespace Repository.Repository
{
        public class ReportConfigRepository : GenericRepository<ReportConfig>, IReportConfigRepository
    {
        private readonly IDatabaseContext _context;
        public ReportConfigRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }
        public ReportConfig GetReportConfigByUserId(string UserId)
        {
            var configuration = GetQueryable().Where(c => c.UserId.Equals(UserId)).FirstOrDefault();
            if (configuration == null)
            {
                configuration = new ReportConfig(UserId, true);

                Add(configuration);

                return configuration;
            }

            return configuration;
        }

    }
}
