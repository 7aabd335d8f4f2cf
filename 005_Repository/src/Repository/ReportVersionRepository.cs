/*
 * Keeps snapshots of reports. SaveReportVersion wraps a Report in a new ReportVersion and stores
 * it through the inherited Add, and GetReportVersionsByReportId returns all stored snapshots of
 * one report, with no ordering applied.
 */
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;
using Models;

namespace Repository.Repository
{
    public class ReportVersionRepository:GenericRepository<ReportVersion>,IReportVersionRepository
    {
        private readonly IDatabaseContext _context;
        public ReportVersionRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        public List<ReportVersion> GetReportVersionsByReportId(string reportId)
        {
            return GetQueryable().Where(t => t.ReportId == reportId).ToList();
        }

        public ReportVersion SaveReportVersion(Report report)
        {
            var reportVersion = new ReportVersion(report);
            return Add(reportVersion);
        }
    }
}
