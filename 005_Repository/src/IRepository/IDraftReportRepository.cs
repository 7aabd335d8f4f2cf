/*
 * Draft report access keyed by report id; the delete and un-approve calls return an int rather
 * than a bool.
 */
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IDraftReportRepository : IRepository<DraftReport>
    {
        DraftReport GetByReportId(string reportId);
        int DeleteByReportId(string reportId);
        int UnApproveByReportId(string reportId);
    }
}
