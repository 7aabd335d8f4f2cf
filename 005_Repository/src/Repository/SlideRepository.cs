/*
 * Reads and updates the Slides collection and builds the SlideDetail and UploadedItem views. Reads
 * filter through GetQueryable and sort by CreatedDate or ModifiedDate. ToDetail serves the list
 * and both single-slide details, pulling the uploader name from Users and patient data from
 * CaseStudys. ReadAllSlide and DeleteSlide issue update operations straight on DbSet rather than
 * replacing documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using Models.ItemView;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
    /// <summary>
    /// Slides that have been scanned or uploaded, with the detail and uploader views.
    /// </summary>
    public class SlideRepository : GenericRepository<Slides>, ISlideRepository
    {
        private readonly IDatabaseContext _context;
        public SlideRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        public List<Slides> GetByCaseStudyID(string casestudyID)
        {
            return GetQueryable().Where(t => t.CaseStudyId == casestudyID).OrderBy(t => t.CreatedDate).ToList();
        }

        public int GetNumberSlidesByCaseStudyID(string casestudyID)
        {
            return GetQueryable().Count(t => t.CaseStudyId == casestudyID);
        }

        /// <summary>
        /// Slides created between the two dates, assigned to a case study or not; the state narrows
        /// the list unless slides in other states are asked for too. Newest first unless revert.
        /// </summary>
        public List<SlideDetail> GetListSlide(bool containError, bool isAssigned, DateTime fromDate, DateTime toDate, bool revert, int state)
        {
            var query = GetQueryable().Where(t => t.CreatedDate >= fromDate && t.CreatedDate <= toDate);
            // Only one side is kept: true keeps slides that have a case study id, false keeps
            // those without. No single call returns both.
            query = isAssigned ? query.Where(t => t.CaseStudyId != null) : query.Where(t => t.CaseStudyId == null);
            if (!containError)
            {
                // The state filter applies only when containError is false; when it is true,
                // slides in every state within the date range are returned.
                query = query.Where(t => t.State == state);
            }
            query = revert ? query.OrderBy(t => t.CreatedDate) : query.OrderByDescending(t => t.CreatedDate);
            // ToDetail runs once per slide and makes its own queries to Users and CaseStudys, so n
            // slides add up to 2n queries.
            return query.ToList().Select(t => ToDetail(t, false)).ToList();
        }

        public List<UploadedItem> GetListSlideByUploader(string userId, int isRead)
        {
            var slides = GetQueryable().Where(t => t.UserId == userId && t.IsRead == isRead).OrderByDescending(t => t.ModifiedDate).ToList();
            // Case studies are loaded in one query for the distinct ids and matched in memory. A
            // slide without a case study, or whose case study is not found, gets a null
            // PatientName.
            var caseStudyIds = slides.Where(t => t.CaseStudyId != null).Select(t => t.CaseStudyId).Distinct().ToList();
            var caseStudies = _context.CaseStudys.AsQueryable().Where(t => caseStudyIds.Contains(t.Id)).ToList();
            return slides.Select(t => new UploadedItem
            {
                Id = t.Id,
                CaseStudyId = t.CaseStudyId,
                FileName = t.FileName,
                FileDirectory = t.FileDirectory,
                FileSize = t.FileSize,
                PatientName = caseStudies.FirstOrDefault(c => c.Id == t.CaseStudyId)?.PatientName,
                State = t.State,
                MachineType = t.MachineType,
                ModifiedDate = t.ModifiedDate
            }).ToList();
        }

        /// <summary>
        /// Marks every slide of the uploader as read or unread and returns how many changed.
        /// </summary>
        public int ReadAllSlide(string userId, int isRead)
        {
            var filter = Builders<Slides>.Filter.And(Builders<Slides>.Filter.Eq(t => t.UserId, userId), FilterDelete());
            var result = DbSet.UpdateMany(filter, Builders<Slides>.Update.Set(t => t.IsRead, isRead));
            // ModifiedCount includes only documents whose IsRead actually changed. For example, 10
            // slides with 3 already at the requested value give 7.
            return (int)result.ModifiedCount;
        }

        public SlideDetail GetSlideDetail(string SID)
        {
            var slide = GetById(SID);
            return slide == null ? null : ToDetail(slide, false);
        }

        /// <summary>
        /// The same detail with the patient name hidden.
        /// </summary>
        public SlideDetail GetHideInfoSlideDetail(string SID)
        {
            var slide = GetById(SID);
            return slide == null ? null : ToDetail(slide, true);
        }

        public List<Slides> GetBySystemCodeId(string code)
        {
            return GetQueryable().Where(t => t.SystemCodeId == code).ToList();
        }

        public Slides GetByTaskId(string taskId)
        {
            return GetQueryable().FirstOrDefault(t => t.TaskId == taskId);
        }

        /// <summary>
        /// Soft-deletes the slide; returns the number of slides deleted.
        /// </summary>
        public int DeleteSlide(string slideId)
        {
            var result = DbSet.UpdateOne(FilterId(slideId), Builders<Slides>.Update.Set(t => t.IsDeleted, true));
            // Gives 0 when the filter matches nothing or IsDeleted is already true, and 1
            // otherwise.
            return (int)result.ModifiedCount;
        }

        private SlideDetail ToDetail(Slides slide, bool hideInfo)
        {
            var detail = new SlideDetail(slide);
            detail.IsAssigned = slide.CaseStudyId != null;
            detail.Uploader = _context.Users.AsQueryable().Where(t => t.Id == slide.UserId).Select(t => t.FullName).FirstOrDefault();
            // Slides without a case study skip this lookup, so Patient and SourceHospital keep
            // whatever the SlideDetail constructor set.
            var caseStudy = slide.CaseStudyId == null ? null : _context.CaseStudys.AsQueryable().FirstOrDefault(t => t.Id == slide.CaseStudyId);
            if (caseStudy != null)
            {
                // With hideInfo, only the patient name goes through Utilities.HideInfo; the
                // hospital is copied either way.
                detail.Patient = hideInfo ? Utilities.Utilities.HideInfo(caseStudy.PatientName) : caseStudy.PatientName;
                detail.SourceHospital = caseStudy.SourceHospital;
            }
            return detail;
        }
    }
}
