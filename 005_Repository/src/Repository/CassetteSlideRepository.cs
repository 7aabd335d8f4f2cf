/*
 * Reads and prepares cassette slide records in MongoDB and hands timeline logging to a separate
 * timeline repository. A filter request becomes a queryable with optional status, code, cassette,
 * patient and study conditions plus one sort, which the list methods count and then page. Changes
 * are returned as update write models that match on Id and a not-deleted flag and set a fixed
 * group of fields; nothing here sends them. The log methods queue timeline entries only for slides
 * whose status still needs tracking, and those entries reach the database only when
 * ExcuteTimelineCmdDB is called.
 */
using Models;
using Models.Request.CassetteSlide;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using static Utilities.Constants;

namespace Repository.Repository
{
    public class CassetteSlideRepository : GenericRepository<CassetteSlide>, ICassetteSlideRepository
    {
        private readonly IDatabaseContext _context;
        /// <summary>
        /// Log calls here only queue entries in this repository; they are written when
        /// ExcuteTimelineCmdDB calls its ExcuteDB.
        /// </summary>
        private readonly ICassetteSlideTimelineRepository _timelineRepository;
        public CassetteSlideRepository(
            IDatabaseContext context,
            ICassetteSlideTimelineRepository timelineRepository
        ) : base(context)
        {
            this._context = context;
            _timelineRepository = timelineRepository;
        }

        /// <summary>
        /// Exact match on Code; returns null when no slide has that code.
        /// </summary>
        public CassetteSlide GetByCode(string code)
        {
            return GetQueryable().Where(t => t.Code == code).FirstOrDefault<CassetteSlide>();
        }

        /// <summary>
        /// total is the count of every match before paging, so callers can show the full size
        /// alongside one page.
        /// </summary>
        public List<CassetteSlide> GetListByFilter(GetCassetteSlideRequest request, ref int total)
        {
            var query = this.GetCassetteSlideQuery(request);
            total = query.Count();
            // A pageSize of 0 means "return everything": with 37 matches pageSize becomes 37 and
            // page 1, so Skip(0).Take(37). With no matches 10000 is used instead of 0. The request
            // object itself is changed, so the caller sees the new page and pageSize.
            if (request.pageSize == 0)
            {
                request.pageSize = total > 0 ? total : 10000;
                request.page = 1;
            }
            // page is 1-based: page 3 with pageSize 20 skips 40 records and takes the next 20.
            return query
                .Skip((request.page - 1) * request.pageSize)
                .Take(request.pageSize).ToList();
        }

        public List<CassetteSlide> GetListByFilter(GetCassetteSlideRequest request, string currentUserId, ref int total)
        {
            var query = GetCassetteSlideQuery(request);
            // Keeps slides held by this user or by no one; it is applied before Count, so total
            // reflects the restriction too.
            query = query.Where(en => en.CurrentUserId == currentUserId || en.CurrentUserId == null);
            total = query.Count();
            if (request.pageSize == 0)
            {
                request.pageSize = total > 0 ? total : 10000;
                request.page = 1;
            }
            return query.Skip((request.page - 1) * request.pageSize).Take(request.pageSize).ToList();
        }

        public IMongoQueryable<CassetteSlide> GetCassetteSlideQuery(GetCassetteSlideRequest request)
        {
            var query = GetQueryable();

            // Each condition is added only when its request value is given; a null or empty status
            // list adds no status condition at all.
            if (request.status != null && request.status.Count > 0)
            {
                query = query.Where(en => request.status.Contains(en.Status));
            }
            if (!string.IsNullOrEmpty(request.Code))
            {
                // Code is a substring match, while the id filters below are exact.
                query = query.Where(en => en.Code.Contains(request.Code));
            }
            if (!string.IsNullOrEmpty(request.CassetteId))
            {
                query = query.Where(en => en.CassetteId == request.CassetteId);
            }
            if (!string.IsNullOrEmpty(request.PatientId))
            {
                query = query.Where(en => en.PatientId == request.PatientId);
            }
            if (!string.IsNullOrEmpty(request.CaseStudyId))
            {
                // The request's CaseStudyId is compared with the slide's StudyId field.
                query = query.Where(en => en.StudyId == request.CaseStudyId);
            }

            string sortField = "";
            bool isSortAsc = true;
            // Only the first sort entry is read; any dir other than exactly "asc" sorts
            // descending.
            if (request.sort != null && request.sort.Length > 0)
            {
                sortField = request.sort[0].field;
                isSortAsc = request.sort[0].dir == "asc";
            }
            if (string.IsNullOrEmpty(sortField))
            {
                // With no sort field the results come in descending Id order.
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                if (isSortAsc)
                {
                    // A sort field other than these two names adds no ordering, so the query is
                    // returned unsorted.
                    switch (sortField)
                    {
                        case "ExpireStorageDate":
                            query = query.OrderBy(t => t.ExpireStorageDate);
                            break;
                        case "CreatedDate":
                            query = query.OrderBy(t => t.CreatedDate);
                            break;
                    }
                }
                else
                {
                    switch (sortField)
                    {
                        case "ExpireStorageDate":
                            query = query.OrderByDescending(t => t.ExpireStorageDate);
                            break;
                        case "CreatedDate":
                            query = query.OrderByDescending(t => t.CreatedDate);
                            break;
                    }
                }
            }

            return query;
        }
        /// <summary>
        /// Builds an update without running it. The filter also requires IsDeleted to be false in
        /// the stored document, so a slide already marked deleted is not matched. Only the seven
        /// fields set below change; all other stored fields keep their values.
        /// </summary>
        public WriteModel<CassetteSlide> ConvertCassetteSlideToUpdateCommand(CassetteSlide cassetteSlide)
        {
            return new UpdateOneModel<CassetteSlide>(
                Builders<CassetteSlide>.Filter.And(
                    Builders<CassetteSlide>.Filter.Eq(en => en.Id, cassetteSlide.Id),
                    Builders<CassetteSlide>.Filter.Eq(en => en.IsDeleted, false)
                ),
                Builders<CassetteSlide>.Update.Set(en => en.Status, cassetteSlide.Status)
                .Set(en => en.CurrentUserId, cassetteSlide.CurrentUserId)
                .Set(en => en.CurrentUserFullname, cassetteSlide.CurrentUserFullname)
                .Set(en => en.IsDeleted, cassetteSlide.IsDeleted)
                .Set(en => en.MarkTypeId, cassetteSlide.MarkTypeId)
                .Set(en => en.ExpireStorageDate, cassetteSlide.ExpireStorageDate)
                .Set(en => en.StorageCollectionId, cassetteSlide.StorageCollectionId)
            );
        }
        /// <summary>
        /// One write model per slide, in list order; an empty list gives an empty result.
        /// </summary>
        public List<WriteModel<CassetteSlide>> ConvertListCassetteSlideToUpdateCommand(List<CassetteSlide> listCassetteSlide)
        {
            List<WriteModel<CassetteSlide>> writeModels = new List<WriteModel<CassetteSlide>>();
            foreach (CassetteSlide cassetteSlide in listCassetteSlide)
            {
                writeModels.Add(ConvertCassetteSlideToUpdateCommand(cassetteSlide));
            }
            return writeModels;
        }

        /// <summary>
        /// Creates a new slide in memory, copying patient, specimen, study and technique from its
        /// cassette; it is neither saved nor added to cassette.CassetteSlideIds.
        /// </summary>
        public CassetteSlide InitSlideByCassette(Cassette cassette, CASESTUDY_STATUS status) {
            int countSlide = cassette.CassetteSlideIds.Count();
            CassetteSlide cassetteSlide = new CassetteSlide();
            cassetteSlide.SetNewId();
            // The suffix is the number of existing slide ids plus one: cassette "C1" with 2 ids
            // gives "C1.3". Calling this twice before the cassette's id list grows yields the same
            // code.
            cassetteSlide.Code = $"{cassette.Code}.{countSlide + 1}";
            cassetteSlide.Status = status;
            cassetteSlide.PatientId = cassette.PatientId;
            cassetteSlide.SpecimenId = cassette.SpecimenId;
            cassetteSlide.CassetteId = cassette.Id;
            cassetteSlide.StudyId = cassette.StudyId;
            cassetteSlide.PathologyTechnique = cassette.PathologyTechnique;
            return cassetteSlide;
        }

        private bool IsSlideNeedLog(CassetteSlide slide)
        {
            // Slides in DESTROYED, RETURNED or COMPLETGED status get no timeline entry; every
            // other status is logged.
            if (slide.Status == CASESTUDY_STATUS.DESTROYED ||
                slide.Status == CASESTUDY_STATUS.RETURNED ||
                slide.Status == CASESTUDY_STATUS.COMPLETGED)
                return false;
            return true;
        }

        /// <summary>
        /// Log node status == WAIT
        /// </summary>
        /// <param name="slide"></param>
        public void LogWaitNode(CassetteSlide slide) {
            if(IsSlideNeedLog(slide))
            _timelineRepository.InitLogWaitNode(slide);
        }
        /// <summary>
        /// Log node status == PROCESSING
        /// </summary>
        /// <param name="slide"></param>
        public void LogProcessingNode(CassetteSlide slide)
        {
            if (IsSlideNeedLog(slide))
                _timelineRepository.InitLogProcessingNode(slide);
        }

        /// <summary>
        /// Log node status == DONE
        /// </summary>
        /// <param name="slide"></param>
        public void LogDoneNode(CassetteSlide slide)
        {
            if (IsSlideNeedLog(slide))
                _timelineRepository.InitLogDoneNode(slide);
        }

        /// <summary>
        /// Log node status == DONE
        /// </summary>
        /// <param name="slides"></param>
        public void LogDoneNodes(List<CassetteSlide> slides)
        {
            // Each slide is checked on its own, so a mixed list queues entries only for the slides
            // that pass.
            foreach(var slide in slides)
            {
                LogDoneNode(slide);
            }
        }

        /// <summary>
        /// Excute timline db
        /// </summary>
        public void ExcuteTimelineCmdDB()
        {
            // Writes every entry queued by the Log methods in one batch and empties the queue.
            _timelineRepository.ExcuteDB();
        }

        /// <summary>
        /// Changes the given slides in place and returns the same list; nothing is saved. All
        /// fields it sets are among those written by ConvertCassetteSlideToUpdateCommand, so its
        /// result can be passed there to persist the change.
        /// </summary>
        public List<CassetteSlide> StoreListCassetteSlide(List<CassetteSlide> cassetteSlides, DateTime expireStorageDate, string userId, string userName) {
            foreach (var item in cassetteSlides)
            {
                item.CurrentUserId = userId;
                item.CurrentUserFullname = userName;
                item.Status = CASESTUDY_STATUS.STORAGE;
                // Storing a slide clears any earlier storage collection link.
                item.StorageCollectionId = null;
                item.ExpireStorageDate = expireStorageDate;
            }
            return cassetteSlides;
        }
    }
}
