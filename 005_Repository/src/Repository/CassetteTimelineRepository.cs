/*
 * Records and reads the timeline of a cassette as it moves through pathology stages. The InitLog
 * methods queue a Wait, Processing or Done node in the instance buffer, stamping the cassette id
 * and the stage found by looking up its current status in CASE_STUDY_MAP_STAGE. Nothing reaches
 * the database until ExcuteDB writes the whole queue in one AddMany call, so callers must call
 * ExcuteDB on the same instance after the InitLog calls. The two read methods return a cassette's
 * nodes oldest first, either all of them or only the newest per stage.
 */
using Models;
using MongoDB.Driver;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using static Utilities.Constants;

namespace Repository.Repository
{
    public class CassetteTimelineRepository : GenericRepository<CassetteTimeline>, ICassetteTimelineRepository
    {
        private readonly IDatabaseContext _context;
        /// <summary>
        /// Per-instance buffer filled by the InitLog methods; ExcuteDB clears it after writing, so
        /// each node is written once.
        /// </summary>
        private List<CassetteTimeline> cassetteTimelines = new List<CassetteTimeline>();
        public CassetteTimelineRepository(IDatabaseContext context) : base (context)
        {
            _context = context;
        }

        public List<CassetteTimeline> GetTimelineByCassetteId(string cassetteId)
        {
            return GetQueryable()
                .Where(en => en.ObjectId == cassetteId)
                .OrderBy(en => en.CreatedDate)
                .ToList();
        }

        /// <summary>
        /// Wait nodes carry no person in charge, unlike Processing and Done nodes, which copy the
        /// cassette's current user.
        /// </summary>
        public void InitLogWaitNode(Cassette cassette)
        {
            cassetteTimelines.Add(new CassetteTimeline()
            {
                ObjectId = cassette.Id,
                PersonInChargeId = null,
                PersonInChargeName = null,
                TimeNodeType = TimeNodeType.Wait,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[cassette.Status]
            });
        }

        public void InitLogProcessingNode(Cassette cassette)
        {
            cassetteTimelines.Add(new CassetteTimeline()
            {
                ObjectId = cassette.Id,
                PersonInChargeId = cassette.CurrentUserId,
                PersonInChargeName = cassette.CurrentUserFullname,
                TimeNodeType = TimeNodeType.Processing,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[cassette.Status]
            });
        }

        public void InitLogDoneNode(Cassette cassette)
        {
            cassetteTimelines.Add(new CassetteTimeline()
            {
                ObjectId = cassette.Id,
                PersonInChargeId = cassette.CurrentUserId,
                PersonInChargeName = cassette.CurrentUserFullname,
                TimeNodeType = TimeNodeType.Done,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[cassette.Status]
            });
        }

        public void ExcuteDB()
        {
            if (cassetteTimelines.Any())
            {
                AddMany(cassetteTimelines.ToList());
                // Reached only after AddMany returns, so a failed write leaves the queued nodes in
                // the buffer for another attempt.
                cassetteTimelines.Clear();
            }
        }

        public List<CassetteTimeline> GetCassetteTimelines(Cassette cassette)
        {
            // Sorting happens in the database and grouping in memory; GroupBy keeps groups in
            // order of first appearance, so stages come out by their earliest node while each
            // keeps only its newest. Example: stage A at t1 and t3 and stage B at t2 give A at t3,
            // then B at t2.
            return GetQueryable()
                 .Where(en => en.ObjectId == cassette.Id)
                 .OrderBy(en => en.CreatedDate)
                 .ToList()
                 .GroupBy(x => x.PathologyStage)
                 .Select(g => g.OrderByDescending(x => x.CreatedDate).First())
                 .ToList();
        }
    }
}
