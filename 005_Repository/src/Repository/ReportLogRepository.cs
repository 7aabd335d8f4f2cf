/*
 * Reads and writes the audit log of a report. GetByReportId loads the report's log entries newest
 * first, pairs each with its report version by ReportVersionId, and flattens the pairs into
 * ReportLogItem rows. Add stamps each entry's Time before storing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;
using Models;
using MongoDB.Driver;
using static Utilities.Constants;

namespace Repository.Repository
{
    public class ReportLogRepository:GenericRepository<ReportLog>,IReportLogRepository
    {
        private readonly IDatabaseContext _context;
        public ReportLogRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        public List<ReportLogItem> GetByReportId(string reportId)
        {
            var result = new List<ReportLogItem>();
            var logs = _context.ReportLogs.AsQueryable().Where(r=>r.ReportId.Equals(reportId)).OrderByDescending(rl=>rl.CreatedDate);
            var reportVersions = _context.ReportVersions.AsQueryable();
            
            // After AsEnumerable the GroupJoin runs in memory, so the whole ReportVersions
            // collection is read to build the join. FirstOrDefault keeps at most one version per
            // log.
            foreach (var t in logs.AsQueryable().AsEnumerable().GroupJoin(reportVersions, pl => pl.ReportVersionId, rv => rv.Id, (pl, rli) => new { log = pl, version = rli.FirstOrDefault() }))
            {
                var item = new ReportLogItem();
                // Only entries whose Info equals this exact text get the version's content fields
                // copied; other entries carry just Info, Username and Time.
                if (t.log.Info.Equals("Duyệt báo cáo"))
                {
                    item.Consultation = t.version.Consultation;
                    item.Diagnose = t.version.Diagnose;
                    item.Discuss = t.version.Discuss;
                    item.MicrobodyDescribe = t.version.MicrobodyDescribe;
                    item.Recommendation = t.version.Recommendation;
                }
                item.Info = t.log.Info;
                item.Username = t.log.Username;
                item.Time = t.log.Time;

                result.Add(item);
            }
            return result;
        }

        override public ReportLog Add(ReportLog obj)
        {
            // Time is stored as text in the DateFormat.HHmmddMMyyyy layout from local server time,
            // replacing any value the caller set.
            obj.Time = DateTime.Now.ToString(DateFormat.HHmmddMMyyyy);
            return base.Add(obj);
        }
    }
}
