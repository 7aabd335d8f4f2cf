/*
 * Report log entries for one report, returned as ReportLogItem views.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IReportLogRepository : IRepository<ReportLog>
    {
        List<ReportLogItem> GetByReportId(string reportId);
    }
}
