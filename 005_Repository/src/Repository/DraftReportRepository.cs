/*
 * Looks up draft reports by their report id and toggles their State flag instead of removing the
 * document.
 */
using Models;
using Repository.IRepository;
using System.Linq;
using Utilities;

namespace Repository.Repository
{
    public class DraftReportRepository : GenericRepository<DraftReport>, IDraftReportRepository
    {
        private readonly IDatabaseContext _context;
        public DraftReportRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        public DraftReport GetByReportId(string reportId)
        {
            return GetQueryable().Where(t => t.ReportId == reportId).FirstOrDefault();
        }

        /// <summary>
        /// Soft delete: sets State to false and saves. A draft must exist for the report id,
        /// because the result of GetByReportId is dereferenced without a null check; the return
        /// value is always 1.
        /// </summary>
        public int DeleteByReportId(string reportId)
        {
            var updateDraftReport = GetByReportId(reportId);
            updateDraftReport.State = false;
            Update(updateDraftReport.Id, updateDraftReport);
            return 1;
        }

        /// <summary>
        /// Reverses DeleteByReportId by setting State back to true and saving.
        /// </summary>
        public int UnApproveByReportId(string reportId)
        {
            var updateDraftReport = GetByReportId(reportId);
            updateDraftReport.State = true;
            Update(updateDraftReport.Id, updateDraftReport);
            return 1;
        }
    }
}
