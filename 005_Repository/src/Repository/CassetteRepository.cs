/*
 * Reads and updates cassettes in MongoDB: lookups by code, codes or slide id, and filtered, paged
 * listing built by GetCassetteQuery. ConvertCassetteToUpdateCommand turns in-memory cassettes into
 * per-document update commands. InitCassetteBySpecimen and StoreListCassette prepare objects
 * without writing them. Timeline logging is passed to the injected timeline repository only for
 * cassettes whose status is still active. ExcuteTimelineCmdDB calls ExcuteDB on the same
 * repository instance, so any state it keeps is shared between the log calls and that call.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using static Utilities.Constants;

namespace Repository.Repository
{
    public class CassetteRepository : GenericRepository<Cassette>, ICassetteRepository
    {
        private readonly IDatabaseContext _context;

private readonly ICassetteTimelineRepository _timelineRepository;
        public CassetteRepository(IDatabaseContext context
, ICassetteTimelineRepository timelineRepository) : base(context)
        {
            _context = context;

_timelineRepository = timelineRepository;
        }

        /// <summary>
        /// Returns the first cassette with exactly this code, or null.
        /// </summary>
        public Cassette GetByCode(string code)
        {
            return GetQueryable().Where(t => t.Code == code).FirstOrDefault();
        }
        public List<Cassette> GetByCodes(List<string> codes)
        {
            // A null or empty list returns an empty result without touching the database.
            if (codes == null || codes.Count == 0)
            {
                return new List<Cassette>();
            }
            var filter = Builders<Cassette>.Filter.In(t => t.Code, codes);
            // The code match is ANDed with the base class's FilterDelete condition.
            filter &= FilterDelete();
            return DbSet.Find(filter).ToList();
        }
        /// <summary>
        /// Same paging rules as the batch listing: total is counted before Skip and Take. pageSize
        /// 0 returns every match on page 1, or uses 10000 when there are none. The request is
        /// modified in place.
        /// </summary>
        public List<Cassette> GetListByFilter(Models.Request.Cassette.GetCassetteRequest request, ref int total)
        {
            var query = GetCassetteQuery(request);
            total = query.Count();
            if (request.pageSize == 0)
            {
                request.pageSize = total > 0 ? total : 10000;
                request.page = 1;
            }
            return query.Skip((request.page - 1) * request.pageSize).Take(request.pageSize).ToList();
        }
        public List<Cassette> GetListByFilter(Models.Request.Cassette.GetCassetteRequest request, string currentUserId, ref int total)
        {
            var query = GetCassetteQuery(request);
            // Keeps only cassettes held by this user or held by nobody. This runs before the
            // count, so total reflects the restriction.
            query = query.Where(en => en.CurrentUserId == currentUserId || en.CurrentUserId == null);
            total = query.Count();
            if (request.pageSize == 0)
            {
                request.pageSize = total > 0 ? total : 10000;
                request.page = 1;
            }
            return query.Skip((request.page - 1) * request.pageSize).Take(request.pageSize).ToList();
        }
        /// <summary>
        /// Each criterion that is set is ANDed in. An empty status list or an empty string code or
        /// batch id is ignored rather than matching nothing. The status list becomes a membership
        /// test. Sorting uses only the first sort entry. Anything but "asc" is descending. No field
        /// means newest id first, and fields other than the two handled leave the order unset.
        /// </summary>
        public IMongoQueryable<Cassette> GetCassetteQuery(Models.Request.Cassette.GetCassetteRequest request)
        {
            var result = GetQueryable();
            if (request.status != null && request.status.Count > 0)
            {
                result = result.Where(en => request.status.Contains(en.Status));
            }
            if (!string.IsNullOrEmpty(request.CassetteBatchId))
            {
                result = result.Where(en => en.CassetteBatchId == request.CassetteBatchId);
            }
            if (!string.IsNullOrEmpty(request.Code))
            {
                result = result.Where(en => en.Code == request.Code);
            }
            if (request.IsMissEmbed.HasValue)
            {
                result = result.Where(en => en.IsMissEmbed == request.IsMissEmbed);
            }
            if (request.Id != null)
            {
                result = result.Where(en => en.Id == request.Id);
            }
            if (request.CaseStudyId != null)
            {
                result = result.Where(en => en.StudyId == request.CaseStudyId);
            }
            if (request.PatientId != null)
            {
                result = result.Where(en => en.PatientId == request.PatientId);
            }
            if (request.IsFrozenSection.HasValue)
            {
                result = result.Where(en => en.IsFrozenSection == request.IsFrozenSection);
            }
            if (request.SpecimenId != null)
            {
                result = result.Where(en => en.SpecimenId == request.SpecimenId);
            }
            var sortBy = "";
            var sortAscending = true;
            if (request.sort != null && request.sort.Length > 0)
            {
                sortBy = request.sort[0].field;
                sortAscending = request.sort[0].dir == "asc";
            }
            if (string.IsNullOrEmpty(sortBy))
            {
                result = result.OrderByDescending(t => t.Id);
            }
            else if (sortAscending)
            {
                switch (sortBy)
                {
                    case "CreatedDate":
                        result = result.OrderBy(t => t.CreatedDate);
                        break;
                    case "ExpireStorageDate":
                        result = result.OrderBy(t => t.ExpireStorageDate);
                        break;
                }
            }
            else
            {
                switch (sortBy)
                {
                    case "CreatedDate":
                        result = result.OrderByDescending(t => t.CreatedDate);
                        break;
                    case "ExpireStorageDate":
                        result = result.OrderByDescending(t => t.ExpireStorageDate);
                        break;
                }
            }
            return result;
        }

        public Cassette GetByCassetteSlideId(string cassetteSlideId)
        {
            // Finds the cassette whose CassetteSlideIds array includes the slide id; null if none.
            return GetQueryable().Where(t => t.CassetteSlideIds.Contains(cassetteSlideId)).FirstOrDefault();
        }

        public WriteModel<Cassette> ConvertCassetteToUpdateCommand(Cassette cassette)
        {
            // Builds, without sending, an update matched on id and IsDeleted false. It overwrites
            // exactly the listed fields with the cassette's current values, and leaves fields such
            // as Code, SpecimenId, PatientId and CreatedDate untouched. Because IsDeleted is among
            // the set fields, the command can soft-delete a cassette. An already deleted cassette
            // is not matched.
            return new UpdateOneModel<Cassette>(Builders<Cassette>.Filter.And(Builders<Cassette>.Filter.Eq(t => t.Id, cassette.Id),
                                    Builders<Cassette>.Filter.Eq(t => t.IsDeleted, false)),
                                    Builders<Cassette>.Update.Set(en => en.Status, cassette.Status).Set(en => en.CurrentUserId, cassette.CurrentUserId)
                                                             .Set(en => en.CurrentUserFullname, cassette.CurrentUserFullname).Set(en => en.CassetteBatchId, cassette.CassetteBatchId)
                                                             .Set(en => en.CassetteBatchCode, cassette.CassetteBatchCode)
                                                             .Set(en => en.FreezeSessionId, cassette.FreezeSessionId).Set(en => en.IsDeleted, cassette.IsDeleted)
                                                             .Set(en => en.IsMissEmbed, cassette.IsMissEmbed).Set(en => en.EmbeddingData, cassette.EmbeddingData)
                                                             .Set(en => en.DecalcificationData, cassette.DecalcificationData).Set(en => en.IsFrozenSection, cassette.IsFrozenSection)
                                                             .Set(en => en.StorageCollectionId, cassette.StorageCollectionId).Set(en => en.ExpireStorageDate, cassette.ExpireStorageDate)
                                                             .Set(en => en.PathologyTechnique, cassette.PathologyTechnique).Set(en => en.CassetteSlideIds, cassette.CassetteSlideIds)
                                                             .Set(en => en.SectioningData, cassette.SectioningData).Set(en => en.StudyId, cassette.StudyId));
        }
        /// <summary>
        /// One update command per cassette, in list order; a null list throws when enumerated.
        /// </summary>
        public List<WriteModel<Cassette>> ConvertListCassetteToUpdateCommand(List<Cassette> listCassette)
        {
            var result = new List<WriteModel<Cassette>>();
            foreach (var cassette in listCassette)
            {
                result.Add(ConvertCassetteToUpdateCommand(cassette));
            }
            return result;
        }

        /// <summary>
        /// Creates an unsaved cassette with a new id, linked to the specimen's id, patient and
        /// study. The number is one past the count of the specimen's existing CassetteCodes, or 1
        /// when GrossingData is null. The new code is not added to that list here, so it must be
        /// recorded before the next call, or the same code is produced again.
        /// </summary>
        public Cassette InitCassetteBySpecimen(Specimen specimen, Utilities.Constants.CASESTUDY_STATUS status)
        {
            var result = new Cassette();
            result.SetNewId();
            result.SpecimenId = specimen.Id;
            result.PathologyTechnique = specimen.PathologyTechnique;
            result.PatientId = specimen.PatientId;
            result.StudyId = specimen.CaseStudyId;
            result.Status = status;
            var cassetteCounts = specimen.GrossingData == null ? 0 : specimen.GrossingData.CassetteCodes.Count();
            switch (specimen.PathologyTechnique)
            {
                case PathologyTechnique.EM:
                    // Specimen code "S1" with two existing cassette codes gives "S1.3".
                    result.Code = string.Format("{0}.{1}", specimen.Code, cassetteCounts + 1);
                    break;
                case PathologyTechnique.FS:
                    result.Code = string.Format("{0}.{1}", specimen.Code, cassetteCounts + 1);
                    break;
                case PathologyTechnique.IHC:
                    result.Code = string.Format("{0}.{1}", specimen.Code, cassetteCounts + 1); 
                    break;
                case PathologyTechnique.IL:
                    // IL ignores the count and always appends "TB", so each IL specimen yields a
                    // single code.
                    result.Code = specimen.Code+"TB";
                    break;
                case PathologyTechnique.ISH:
                    result.Code = string.Format("{0}.{1}", specimen.Code, cassetteCounts + 1);
                    break;
                case PathologyTechnique.KASOP:
                    result.Code = string.Format("{0}.{1}", specimen.Code, cassetteCounts + 1);
                    break;
                case PathologyTechnique.KASOT:
                    result.Code = string.Format("{0}.{1}", specimen.Code, cassetteCounts + 1);
                    break;
                // Techniques not listed above cannot get a code, and the call throws.
                default:
                    throw new Exception("Không thể tạo mã cassette");
            }
            return result;
        }

      
        /// <summary>
        /// Cassettes that are storaged, completed, cancelled or discarded are left out of the
        /// timeline. Every other status is logged.
        /// </summary>
        private bool IsCassetteNeedLog(Cassette cassette)
        {
            switch (cassette.Status)
            {
                case Utilities.Constants.CASESTUDY_STATUS.STORAGED:
                    return false;

                case Utilities.Constants.CASESTUDY_STATUS.COMPLETED:
                    return false;

                case Utilities.Constants.CASESTUDY_STATUS.CANCEL:
                    return false;

                case Utilities.Constants.CASESTUDY_STATUS.DISCARD:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Each of the three log methods forwards to the matching timeline call only when
        /// IsCassetteNeedLog allows it. Otherwise it does nothing.
        /// </summary>
        public void LogWaitNode(Cassette cassette)
        {
            if (IsCassetteNeedLog(cassette))
            {
                _timelineRepository.InitLogWaitNode(cassette);
            }
        }

        public void LogProcessingNode(Cassette cassette)
        {
            if (IsCassetteNeedLog(cassette))
            {
                _timelineRepository.InitLogProcessingNode(cassette);
            }
        }

        public void LogDoneNode(Cassette cassette)
        {
            if (IsCassetteNeedLog(cassette))
            {
                _timelineRepository.InitLogDoneNode(cassette);
            }
        }

        /// <summary>
        /// Applies the same status check to each cassette one by one.
        /// </summary>
        public void LogDoneNodes(List<Cassette> cassettes)
        {
            foreach (var cassette in cassettes)
            {
                LogDoneNode(cassette);
            }
        }

        public void ExcuteTimelineCmdDB()
        {
            _timelineRepository.ExcuteDB();
        }

        /// <summary>
        /// Changes the given objects in place and writes nothing. It hands them to the user, marks
        /// them READY_STORAGED, clears any storage collection and sets the expiry, then returns the
        /// same list. All these fields are covered by ConvertCassetteToUpdateCommand, so that
        /// command can persist them.
        /// </summary>
        public List<Cassette> StoreListCassette(List<Cassette> cassettes, DateTime expireStorageDate, string userId, string userName)
        {
            foreach (var cassette in cassettes)
            {
                cassette.CurrentUserId = userId;
                cassette.CurrentUserFullname = userName;
                cassette.Status = CASESTUDY_STATUS.READY_STORAGED;
                cassette.StorageCollectionId = null;
                cassette.ExpireStorageDate = expireStorageDate;
            }
            return cassettes;
        }

        /// <summary>
        /// Marks the cassettes as held by the user.
        /// </summary>
        public void UpdateCurrentUserCassette(List<string> cassetteIds, string userId, string userName)
        {
            // Only ids in the list that are not deleted are updated. Unknown or deleted ids are
            // skipped without error, and an empty list matches nothing.
            DbSet.UpdateMany(Builders<Cassette>.Filter.And(Builders<Cassette>.Filter.In(en => en.Id, cassetteIds), FilterDelete()),
                        Builders<Cassette>.Update.Set(en => en.CurrentUserId, userId)
                        .Set(en => en.CurrentUserFullname, userName));
        }
    }
}
