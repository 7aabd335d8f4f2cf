/*
 * Records a specimen's timeline in two phases. The InitLog methods queue a Wait, Processing or
 * Done entry in an in-memory list held by this repository instance, and ExcuteDB writes the whole
 * queue with one AddMany and then empties it. Entries queued by any caller on the instance are
 * written by the next ExcuteDB call on it. Reads go straight to the database and return either the
 * full history of a specimen in creation order or only the newest entry for each pathology stage.
 */
using System.Collections.Generic;
using Repository.IRepository;
using Models;
using System.Linq;
using Utilities;
using MongoDB.Driver.Linq;
using log4net;
using MongoDB.Driver;
using MongoDB.Bson;

namespace Repository.Repository
{
    public class SpecimenTimelineRepository : GenericRepository<SpecimenTimeline>, ISpecimenTimelineRepository
    {
        private readonly IDatabaseContext _context;
        /// <summary>
        /// Entries pile up until ExcuteDB writes them; it then clears them, so a second ExcuteDB
        /// call does not insert them again.
        /// </summary>
        private List<SpecimenTimeline> specimenTimelines = new List<SpecimenTimeline>();

        public SpecimenTimelineRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        public List<SpecimenTimeline> GetTimelineBySpecimenId(string specimenId)
        {
            // ObjectId holds the specimen's Id, and entries are ordered oldest first by
            // CreatedDate.
            return GetQueryable().Where(en => en.ObjectId == specimenId)
                                     .OrderBy(en => en.CreatedDate).ToList();
        }

        public void InitLogWaitNode(Specimen specimen)
        {
            // A wait entry has no person in charge. Its PathologyStage comes from the specimen's
            // current Status through the Constants map, so Status must already hold the stage
            // being logged.
            specimenTimelines.Add(new SpecimenTimeline
            {
                ObjectId = specimen.Id,
                PersonInChargeId = null,
                PersonInChargeName = null,
                TimeNodeType = Constants.TimeNodeType.Wait,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[specimen.Status]
            });

        }
        public void InitLogProcessingNode(Specimen specimen)
        {
            // Processing and Done entries record the specimen's current user id and full name as
            // the person in charge.
            specimenTimelines.Add(new SpecimenTimeline
            {
                ObjectId = specimen.Id,
                PersonInChargeId = specimen.CurrentUserId,
                PersonInChargeName = specimen.CurrentUserFullname,
                TimeNodeType = Constants.TimeNodeType.Processing,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[specimen.Status]
            });
        }

        public void InitLogDoneNode(Specimen specimen)
        {
            specimenTimelines.Add(new SpecimenTimeline
            {
                ObjectId = specimen.Id,
                PersonInChargeId = specimen.CurrentUserId,
                PersonInChargeName = specimen.CurrentUserFullname,
                TimeNodeType = Constants.TimeNodeType.Done,
                PathologyStage = Constants.CASE_STUDY_MAP_STAGE[specimen.Status]
            });
        }

        public void ExcuteDB()
        {
            // An empty queue is skipped, so no empty batch is sent to AddMany.
            if(specimenTimelines.Count > 0)
            {
                // ToList hands AddMany a new list, so the Clear on the next line empties only the
                // queue and not the batch being written.
                AddMany(specimenTimelines.ToList());
                specimenTimelines.Clear();
            }
        }

        public List<SpecimenTimeline> GetSpecimenTimelines(Specimen specimen)
        {
            // ToList brings the sorted entries into memory, so GroupBy and First run in memory.
            // Each stage keeps only its newest entry: entries for one stage at 9:00 and 10:00
            // leave the 10:00 one. Groups come out in the order each stage first appears.
            return GetQueryable().Where(en => en.ObjectId == specimen.Id)
                                     .OrderBy(en => en.CreatedDate)
                                     .ToList().GroupBy(x => x.PathologyStage)
                                     .Select(g => g.OrderByDescending(x => x.CreatedDate).First()).ToList();
        }
    }
}
