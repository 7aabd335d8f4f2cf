/*
 * Reports fetched by case study, optionally by state, as entities or as item views. A single
 * report can be converted to an item, and a print item can be built from an object id.
 */
using Models;
using Models.ItemView;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IReportRepository : IRepository<Report>
    {
        List<ReportItem> GetItemByCaseStudyId(string casestudyId);
        List<Report> GetByCaseStudyId(string casestudyId);
        List<Report> GetByCaseStudyIdAndState(string casestudyId, Constants.ReportState state);
        CaseStudyDiscardReport CaseStudyStateDiscard(string casestudyId);
        ReportItem GetReportItemByReport(Report report);
        PrintReportItem GetPrintReportItemById(string objectId);

        /// <summary>
        /// Takes many case-study ids but returns a List&lt;string&gt;, not reports.
        /// </summary>
        List<string> GetByCaseStudyIds(List<string> caseStudyIds);
    }
}
