/*
 * Builds timeline entries for slide status changes, holds them in a per-instance queue and inserts
 * them in one batch, and reads back the latest entry per stage for a slide. The three Init methods
 * differ only in person and node type: a wait entry has no person and NONE, processing records the
 * slide's current user with START, done records it with END. Each entry's stage comes from looking
 * up the slide's status in CASE_STUDY_MAP_STAGE. Entries queued on one instance are written only
 * by ExcuteDB on that same instance.
 */
using Models;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using static Utilities.Constants;

namespace Repository.Repository
{
    /// <summary>
    /// Timeline entries are kept in an in-memory list until ExcuteDB saves them and empties the
    /// list.
    /// </summary>
    public class CassetteSlideTimelineRepository : GenericRepository<CassetteSlideTimeline>, ICassetteSlideTimelineRepository
    {
        private readonly IDatabaseContext _context;
        private List<CassetteSlideTimeline> slideTimelines = new List<CassetteSlideTimeline>();
        public CassetteSlideTimelineRepository(IDatabaseContext context) : base(context)
        {
            this._context = context;
        }

        public void InitLogWaitNode(CassetteSlide slide)
        {
            var slideTimeline = new CassetteSlideTimeline()
            {
                ObjectId = slide.Id,
                PersonInChargeId = null,
                PersonInChargeName = null,
                TimeNodeType = TimeNodeType.NONE,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[slide.Status],
            };
            this.slideTimelines.Add(slideTimeline);
        }

        public void InitLogProcessingNode(CassetteSlide slide)
        {
            var slideTimeline = new CassetteSlideTimeline()
            {
                ObjectId = slide.Id,
                PersonInChargeId = slide.CurrentUserId,
                PersonInChargeName = slide.CurrentUserFullname,
                TimeNodeType = TimeNodeType.START,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[slide.Status],
            };
            this.slideTimelines.Add(slideTimeline);
        }

        public void InitLogDoneNode(CassetteSlide slide)
        {
            var slideTimeline = new CassetteSlideTimeline()
            {
                ObjectId = slide.Id,
                PersonInChargeId = slide.CurrentUserId,
                PersonInChargeName = slide.CurrentUserFullname,
                TimeNodeType = TimeNodeType.END,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[slide.Status],
            };
            slideTimelines.Add(slideTimeline);
        }

        public void ExcuteDB()
        {
            // An empty queue writes nothing. The list is cleared after writing, so calling this
            // twice on the same instance inserts each entry once.
            if (slideTimelines.Any())
            {
                // ToList hands AddMany a separate copy, so clearing the queue on the next line
                // does not empty the list that was passed in.
                this.AddMany(slideTimelines.ToList());
                slideTimelines.Clear();
            }
        }

        /// <summary>
        /// Loads all entries for the slide sorted by CreatedDate ascending, then groups them in
        /// memory by stage and keeps the newest of each group. Groups follow the order of each
        /// stage's earliest entry: stage A at t1 and t3 with stage B at t2 gives [A at t3, B at
        /// t2].
        /// </summary>
        public List<CassetteSlideTimeline> GetSlideTimelines(CassetteSlide slide)
        {
            return GetQueryable()
                .Where(en => en.ObjectId == slide.Id)
                .OrderBy(en => en.CreatedDate)
                .ToList()
                .GroupBy(x => x.PathologyStage)
                .Select(g => {
                    return g.OrderByDescending(x => x.CreatedDate).First();
                })
                .ToList();
        }
    }
}
