/*
 * Report configuration fetched by user id.
 */
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IReportConfigRepository : IRepository<ReportConfig>
    {
        ReportConfig GetReportConfigByUserId(string UserId);
    }
}
