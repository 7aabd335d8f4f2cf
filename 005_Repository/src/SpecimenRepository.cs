/*
 * Builds queries over Specimen documents and prepares their updates, on top of the generic
 * repository. GetSpecimenQuery turns a GetSpecimenRequest into a filtered, sorted MongoDB LINQ
 * query, and the two GetListByFilter overloads count and page it; one of them also keeps only
 * specimens held by a given user or by nobody. The Log methods forward a specimen to the timeline
 * repository unless its status is RELEASED, DONE or ARCHIVED, and ExcuteTimelineCmdDB calls
 * ExcuteDB on that same repository. StoreListSpecimen changes specimens in memory, and
 * ConvertListSpecimenToUpdateCommand turns them into UpdateOneModel commands; neither method
 * writes to the database itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using Models.Request.Specimen;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using Repository.Repository;
using Utilities;
using CASESTUDY_STATUS = Utilities.Constants.CASESTUDY_STATUS;

namespace Repository
{
    public class SpecimenRepository : GenericRepository<Specimen>, ISpecimenRepository
    {
        private readonly IDatabaseContext _context;
        /// <summary>
        /// Receives the Log calls and the ExcuteTimelineCmdDB call.
        /// </summary>
        private readonly ISpecimenTimelineRepository _specimenTimelineRepository;

        public SpecimenRepository(IDatabaseContext context, ISpecimenTimelineRepository specimenTimelineRepository) : base(context)
        {
            _context = context;
            _specimenTimelineRepository = specimenTimelineRepository;
        }

        /// <summary>
        /// Counts the whole filtered result into total before paging. A pageSize of 0 means return
        /// everything: pageSize becomes total, page is reset to 1, and both values are written back
        /// into the caller's request. Example: page 3 with pageSize 20 skips 40 and takes 20, while
        /// 57 matches with pageSize 0 returns all 57 on page 1.
        /// </summary>
        public List<Specimen> GetListByFilter(GetSpecimenRequest request, ref int total)
        {
            var query = GetSpecimenQuery(request);
            total = query.Count();
            if (request.pageSize == 0)
            {
                // The 10000 fallback is used only when total is 0, that is, when nothing matched.
                request.pageSize = (total) > 0 ? total : 10000;
                request.page = 1;
            }
            return query.Skip((request.page - 1) * request.pageSize).Take(request.pageSize).ToList();
        }

        /// <summary>
        /// Pages the same way as the other overload. After the request filters it keeps only
        /// specimens whose CurrentUserId equals currentUserId or is null, so total counts that
        /// narrower set.
        /// </summary>
        public List<Specimen> GetListByFilter(GetSpecimenRequest request, string currentUserId, ref int total)
        {
            var query = GetSpecimenQuery(request);
            query = query.Where(en => en.CurrentUserId == currentUserId || en.CurrentUserId == null);
            total = query.Count();
            if (request.pageSize == 0)
            {
                request.pageSize = (total) > 0 ? total : 10000;
                request.page = 1;
            }
            return query.Skip((request.page - 1) * request.pageSize).Take(request.pageSize).ToList();
        }

        /// <summary>
        /// Combines the filters with AND and applies each one only when its request value is
        /// present. A null or empty status list, or an empty string, puts no condition on that
        /// field. The query is returned without being executed.
        /// </summary>
        public IMongoQueryable<Specimen> GetSpecimenQuery(GetSpecimenRequest request)
        {
            var query = GetQueryable();
            if (request.status != null && request.status.Count > 0)
            {
                query = query.Where(en => request.status.Contains(en.Status));
            }
            if (!string.IsNullOrEmpty(request.Code))
            {
                // Code matches as a substring, while PatientId, CaseStudyId and Id must match
                // exactly.
                query = query.Where(en => en.Code.Contains(request.Code));
            }
            if (!string.IsNullOrEmpty(request.PatientId))
            {
                query = query.Where(en => en.PatientId == request.PatientId);
            }
            if (!string.IsNullOrEmpty(request.CaseStudyId))
            {
                query = query.Where(en => en.CaseStudyId == request.CaseStudyId);
            }
            if (!string.IsNullOrEmpty(request.Id))
            {
                query = query.Where(en => en.Id == request.Id);
            }
            // Only the first sort entry is used. Sorting is ascending only when dir is exactly
            // "asc"; any other value, null included, sorts descending.
            string field = "";
            bool isSortAsc = true;
            if (request.sort != null && request.sort.Length > 0)
            {
                field = request.sort[0].field;
                isSortAsc = request.sort[0].dir == "asc";
            };
            if (string.IsNullOrEmpty(field))
            {
                // With no sort field, results come newest Id first.
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                if (isSortAsc)
                {
                    // Only CreatedDate and ExpireStorageDate are recognised here. Any other field
                    // name leaves the query without an order rather than falling back to the Id
                    // order.
                    switch (field)
                    {
                        case "CreatedDate":
                            query = query.OrderBy(t => t.CreatedDate);
                            break;
                        case "ExpireStorageDate":
                            query = query.OrderBy(t => t.ExpireStorageDate);
                            break;
                    }
                }
                else
                {
                    switch (field)
                    {
                        case "CreatedDate":
                            query = query.OrderByDescending(t => t.CreatedDate);
                            break;
                        case "ExpireStorageDate":
                            query = query.OrderByDescending(t => t.ExpireStorageDate);
                            break;
                    }
                }
            }
            return query;
        }

        /// <summary>
        /// Skips specimens whose status is RELEASED, DONE or ARCHIVED, so no timeline node is
        /// logged for them; LogProcessingNode and LogDoneNode repeat the same status check.
        /// </summary>
        public void LogWaitNode(Specimen specimen)
        {
            if(specimen.Status == CASESTUDY_STATUS.RELEASED||specimen.Status == CASESTUDY_STATUS.DONE ||specimen.Status ==  CASESTUDY_STATUS.ARCHIVED)
            {
                return;
            }
            _specimenTimelineRepository.InitLogWaitNode(specimen);
        }

        public void LogProcessingNode(Specimen specimen)
        {
            if (specimen.Status == CASESTUDY_STATUS.RELEASED || specimen.Status == CASESTUDY_STATUS.DONE || specimen.Status == CASESTUDY_STATUS.ARCHIVED)
            {
                return;
            }
            _specimenTimelineRepository.InitLogProcessingNode(specimen);
        }

        public void LogDoneNode(Specimen specimen)
        {
            if (specimen.Status == CASESTUDY_STATUS.RELEASED || specimen.Status == CASESTUDY_STATUS.DONE || specimen.Status == CASESTUDY_STATUS.ARCHIVED)
            {
                return;
            }
            _specimenTimelineRepository.InitLogDoneNode(specimen);
        }

        /// <summary>
        /// Runs LogDoneNode's status check on each specimen separately, so some specimens in the
        /// list can be skipped while others are logged.
        /// </summary>
        public void LogDoneNodes(List<Specimen> specimens)
        {
            foreach (Specimen specimen in specimens)
            {
                LogDoneNode(specimen);
            }
        }

        public void ExcuteTimelineCmdDB()
        {
            _specimenTimelineRepository.ExcuteDB();
        }

        /// <summary>
        /// Changes the passed objects in place and returns the same list. Each specimen loses its
        /// current user and storage collection, is marked STORED and gets the given expiry date.
        /// Nothing is saved here; the update commands built below carry these values to the
        /// database.
        /// </summary>
        public List<Specimen> StoreListSpecimen(List<Specimen> specimens, DateTime expireStorageDate)
        {
            foreach (Specimen specimen in specimens)
            {
                specimen.CurrentUserId = null;
                specimen.CurrentUserFullname = null;
                specimen.Status = CASESTUDY_STATUS.STORED;
                specimen.StorageCollectionId = null;
                specimen.ExpireStorageDate = expireStorageDate;
            }
            return specimens;
        }

        /// <summary>
        /// Produces one command per specimen, in list order; an empty list gives an empty command
        /// list.
        /// </summary>
        public List<WriteModel<Specimen>> ConvertListSpecimenToUpdateCommand(List<Specimen> listSpecimen)
        {
            List<WriteModel<Specimen>> listCmd = new List<WriteModel<Specimen>>();
            foreach (Specimen specimen in listSpecimen)
            {
                listCmd.Add(ConvertSpecimenToUpdateCommand(specimen));
            }
            return listCmd;
        }

        public WriteModel<Specimen> ConvertSpecimenToUpdateCommand(Specimen specimen)
        {
            // The filter also requires IsDeleted to be false, so the command leaves a soft-deleted
            // specimen with that Id unchanged.
            var filter = Builders<Specimen>.Filter.And(
                                Builders<Specimen>.Filter.Eq(en => en.Id, specimen.Id),
                                Builders<Specimen>.Filter.Eq(x => x.IsDeleted, false)
                                );
            // Writes exactly the five fields that StoreListSpecimen changes, copied from the
            // in-memory specimen. Any other change to the object is not saved by this command.
            var update = Builders<Specimen>.Update.Set(x => x.Status, specimen.Status)
                                                .Set(x => x.CurrentUserId, specimen.CurrentUserId)
                                               .Set(x => x.CurrentUserFullname, specimen.CurrentUserFullname)
                                               .Set(x => x.StorageCollectionId, specimen.StorageCollectionId)
                                               .Set(x => x.ExpireStorageDate, specimen.ExpireStorageDate);
            return new UpdateOneModel<Specimen>(filter, update);
        }
    }
}
