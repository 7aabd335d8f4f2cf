/*
 * Reads the LogObject audit collection and turns entries into view items. The case study and
 * annotation lists each run one filtered, newest-first query and are shaped in memory; the case
 * study list makes one extra query to ReportVersions to copy report text into the entries.
 * GetAdminLog stacks optional filters on one queryable, counts it, then pages it.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using Models.ItemView;
using Models.Request;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using static Utilities.Constants;

namespace Repository.Repository
{
    /// <summary>
    /// Audit log over the LogObject collection: per case study, per slide for annotations, and the
    /// admin search.
    /// </summary>
    public class LogRepository : GenericRepository<LogObject>, ILogRepository
    {
        /// <summary>
        /// The same context given to the base class, kept here to reach the ReportVersions and
        /// UserGroupMappings collections.
        /// </summary>
        private readonly IDatabaseContext _context;
        public LogRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Newest first; an entry that points at a report version also carries that version's text.
        /// </summary>
        public List<CasestudyLogItem> GetCasestudyLogByCasestudyId(string casestudyId)
        {
            var logs = GetQueryable().Where(t => t.CasestudyId == casestudyId).OrderByDescending(t => t.CreatedDate).ToList();
            // Entries without a version are skipped, and duplicates are dropped, so all linked
            // versions come back in one query rather than one query per entry.
            var versionIds = logs.Where(t => t.ReportVersionId != null).Select(t => t.ReportVersionId).Distinct().ToList();
            var versions = _context.ReportVersions.AsQueryable().Where(t => versionIds.Contains(t.Id)).ToList();
            var result = new List<CasestudyLogItem>();
            foreach (var log in logs)
            {
                var item = new CasestudyLogItem();
                // Matched in memory; if no version is found, the report fields stay unset and the
                // entry still appears.
                var version = versions.FirstOrDefault(t => t.Id == log.ReportVersionId);
                if (version != null)
                {
                    item.MicrobodyDescribe = version.MicrobodyDescribe;
                    item.Diagnose = version.Diagnose;
                    item.Discuss = version.Discuss;
                    item.Recommendation = version.Recommendation;
                    item.Consultation = version.Consultation;
                }
                item.Username = log.Username;
                item.Info = log.Info;
                item.LogType = log.LogType;
                item.OtherInfo = log.OtherInfo;
                item.Time = log.CreatedDate;
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Annotation entries are saved with the slide id as OtherInfo and the annotation as
        /// RelatedObject; newest first.
        /// </summary>
        public List<AnnotationLogItem> GetAnnotationLogBySlideId(string slideId)
        {
            var types = new List<LogType> { LogType.CreateAnnotation, LogType.UpdateAnnotation, LogType.DeleteAnnotation };
            // Matches the slide id in either SlideId or OtherInfo, and keeps only the three
            // annotation types.
            return GetQueryable().Where(t => (t.SlideId == slideId || t.OtherInfo == slideId) && types.Contains(t.LogType))
                .OrderByDescending(t => t.CreatedDate).ToList()
                .Select(t => new AnnotationLogItem
                {
                    Username = t.Username,
                    Info = t.Info,
                    LogType = t.LogType,
                    AnnotationId = t.RelatedObject,
                    Time = t.CreatedDate
                }).ToList();
        }

        /// <summary>
        /// Filters by time range, type, user and the users of a group; total is the count before
        /// paging.
        /// </summary>
        public List<LogObject> GetAdminLog(LogRequest request, ref int total)
        {
            var query = GetQueryable();
            if (request.From.HasValue)
            {
                // From and To are both inclusive bounds on CreatedDate.
                query = query.Where(t => t.CreatedDate >= request.From.Value);
            }
            if (request.To.HasValue)
            {
                query = query.Where(t => t.CreatedDate <= request.To.Value);
            }
            if (request.Type.HasValue)
            {
                query = query.Where(t => t.LogType == request.Type.Value);
            }
            if (!string.IsNullOrEmpty(request.UserId))
            {
                query = query.Where(t => t.UserId == request.UserId);
            }
            if (!string.IsNullOrEmpty(request.GroupId))
            {
                // The group becomes a list of user ids from its mappings that are not deleted; a
                // group with no such mappings gives an empty list and so no entries.
                var userIds = _context.UserGroupMappings.AsQueryable().Where(t => t.GroupId == request.GroupId && !t.IsDeleted).Select(t => t.UserId).ToList();
                query = query.Where(t => userIds.Contains(t.UserId));
            }
            // Counted after filtering but before paging, so total is the full match count: 45
            // matches with Skip 40 and Take 10 give a total of 45 and 5 entries.
            total = query.Count();
            return query.OrderByDescending(t => t.CreatedDate).Skip(request.Skip).Take(request.Take).ToList();
        }
    }
}
