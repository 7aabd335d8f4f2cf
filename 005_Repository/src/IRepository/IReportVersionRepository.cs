/*
 * Report versions: SaveReportVersion builds one from a Report, and GetReportVersionsByReportId
 * reads them back.
 */
using Models;
using System.Collections.Generic;

namespace Repository.IRepository
{
    public interface IReportVersionRepository : IRepository<ReportVersion>
    {
        ReportVersion SaveReportVersion(Report report);
        List<ReportVersion> GetReportVersionsByReportId(string reportId);
    }
}
