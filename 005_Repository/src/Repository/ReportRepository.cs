/*
 * Reads and updates pathology reports for case studies and turns them into ReportItem views. The
 * item builders resolve the approving and reading doctors through the Users collection.
 * GetItemByCaseStudyId also shows an active draft's text while a report is in use in the Reading
 * or Approving state. GetPrintReportItemById chains GetReportItemById with the case study and
 * patient repositories to build a printable item. Update checks doctor ids against the users
 * repository, then fills blank doctor ids and missing times from the stored copy before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;
using Models;
using MongoDB.Driver;
using Models.ItemView;
using static Utilities.Constants;
using Utilities;

namespace Repository.Repository
{
    public class ReportRepository : GenericRepository<Report>, IReportRepository
    {
        private readonly IDatabaseContext _context;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly IPatientRepository _patientRepository;
        private readonly IUsersRepository _usersRepository;
        /// <summary>
        /// The case study and patient repositories serve only GetPrintReportItemById, and the users
        /// repository only IsValidReport; the item builders query _context.Users directly.
        /// </summary>
        public ReportRepository(IDatabaseContext context, ICaseStudyRepository caseStudyRepository, IPatientRepository patientRepository, IUsersRepository usersRepository) : base(context)
        {
            _context = context;
            _caseStudyRepository = caseStudyRepository;
            _patientRepository = patientRepository;
            _usersRepository = usersRepository;
        }

        /// <summary>
        /// Picks the report with the latest ModifiedDate for the case study and returns its State
        /// and Using. With no reports, the result is a new CaseStudyDiscardReport with default
        /// fields.
        /// </summary>
        public CaseStudyDiscardReport CaseStudyStateDiscard(string casestudyId)
        {
            var reports = GetQueryable().Where(r => r.CaseStudyId.Equals(casestudyId)).ToList();
            var result = new CaseStudyDiscardReport();
            if (reports.Count != 0)
            {
                var reportsort = reports.OrderByDescending(r => r.ModifiedDate).ToList();
                result.State = reportsort[0].State;
                result.Using = reportsort[0].Using;
                return result;
            }
            return result;
        }
        /// <summary>
        /// Builds one ReportItem per report of the case study. Doctor names are filled first. The
        /// content then comes from the report itself when Using is empty, from the active draft
        /// when one was found, or otherwise from the report with ModifiedDate as ReadTime.
        /// </summary>
        public List<ReportItem> GetItemByCaseStudyId(string casestudyId)
        {
            var listreportItem = new List<ReportItem>();
            var reports = GetQueryable().Where(r => r.CaseStudyId == casestudyId).ToList();
            foreach (var report in reports)
            {
                var reportItem = new ReportItem();
                // The approving doctor is shown only once State has reached Approving or a higher
                // value, and the approval time only when State is exactly Approved.
                if (!string.IsNullOrEmpty(report.ApproveDoctor) && report.ApproveDoctor != Constants.OBJECT_ID_EMPTY && report.State >= (int)ReportState.Approving)
                {
                    //duyet
                    var user = _context.Users.AsQueryable().FirstOrDefault(u => u.Id.Equals(report.ApproveDoctor));
                    reportItem.ApproveDoctor = user.GetFullName();
                    reportItem.ApproveDoctorId = user.Id.ToString();
                    if (report.State == (int)ReportState.Approved)
                    {
                        reportItem.ApproveTime = string.Format(DateFormat.FORMAT_ddMMYYY_HHmmss, report.ApproveTime);
                    }
                }
                // The reading doctor is shown whenever an id is set, but ReadTime is set here only
                // from Reported upward. Both later branches that handle a report in use overwrite
                // ReadTime.
                if (!string.IsNullOrEmpty(report.ReadDoctor) && report.ReadDoctor != Constants.OBJECT_ID_EMPTY)
                {
                    //sua
                    var user = _context.Users.AsQueryable().FirstOrDefault(u => u.Id.Equals(report.ReadDoctor));
                    reportItem.ReadDoctor = user.GetFullName();
                    reportItem.ReadDoctorId = user.Id.ToString();
                    if (report.State >= (int)ReportState.Reported)
                    {
                        reportItem.ReadTime = string.Format(DateFormat.FORMAT_ddMMYYY_HHmmss, report.ReadTime);
                    }
                }
                DraftReport draft = null;
                // A draft is looked up only in the Reading and Approving states, and only one
                // whose State is true.
                if (report.State == (int)ReportState.Reading || report.State == (int)ReportState.Approving)
                {
                    draft = _context.DraftReports.AsQueryable().FirstOrDefault(dr => dr.ReportId.Equals(report.Id) && dr.State == true);
                }
                // When nobody is using the report, its saved fields are shown as they are.
                // ApproveTime is formatted here whatever the state, which replaces the value set
                // above.
                if (String.IsNullOrEmpty(report.Using))
                {
                    reportItem.Id = report.Id.ToString();//Id
                    reportItem.CaseStudyId = report.CaseStudyId.ToString();//CasestudyId
                    reportItem.ApproveTime = string.Format(DateFormat.FORMAT_ddMMYYY_HHmmss, report.ApproveTime); ;//thoi gian duyet
                    reportItem.Consultation = report.Consultation;//Hội chuẩn
                    reportItem.Diagnose = report.Diagnose;//Chẩn Đoán
                    reportItem.Discuss = report.Discuss;//Bàn luận
                    reportItem.MicrobodyDescribe = report.MicrobodyDescribe;//Mô tả vi thể
                    reportItem.Recommendation = report.Recommendation;//Đề NGhị
                    reportItem.State = report.State;//Trang thái 
                    reportItem.UnSaved = report.UnSaved;//Luu
                    reportItem.Using = report.Using;//Sử dụng
                }
                else if (draft != null)
                {
                    // While the report is in use, the active draft's text replaces the saved text
                    // and the draft's ModifiedDate becomes ReadTime. CaseStudyId is not set in
                    // this branch, and UnSaved is reported as false.
                    reportItem.Id = draft.ReportId.ToString();
                    reportItem.ReadTime = String.Format(DateFormat.FORMAT_ddMMYYY_HHmmss, draft.ModifiedDate);//thoi gian sua
                    reportItem.Consultation = draft.Consultation;//Hội chuẩn
                    reportItem.Diagnose = draft.Diagnose;//Chẩn Đoán
                    reportItem.Discuss = draft.Discuss;//Bàn luận
                    reportItem.MicrobodyDescribe = draft.MicrobodyDescribe;//Mô tả vi thể
                    reportItem.Recommendation = draft.Recommendation;//Đề NGhị
                    reportItem.State = report.State;//Trang thái 
                    reportItem.UnSaved = false;//Luu
                    reportItem.Using = report.Using;//Sử dụng
                }
                else
                {
                    // Reached when the report is in use but no active draft was found, as in the
                    // Reported state; the report's ModifiedDate stands as ReadTime.
                    reportItem.Id = report.Id;
                    reportItem.ReadTime = String.Format(DateFormat.FORMAT_ddMMYYY_HHmmss, report.ModifiedDate);//thoi gian sua
                    reportItem.Consultation = report.Consultation;//Hội chuẩn
                    reportItem.Diagnose = report.Diagnose;//Chẩn Đoán
                    reportItem.Discuss = report.Discuss;//Bàn luận
                    reportItem.MicrobodyDescribe = report.MicrobodyDescribe;//Mô tả vi thể
                    reportItem.Recommendation = report.Recommendation;//Đề NGhị
                    reportItem.State = report.State;//Trang thái 
                    reportItem.UnSaved = false;//Luu
                    reportItem.Using = report.Using;//Sử dụng
                }

                listreportItem.Add(reportItem);
            }
            return listreportItem;
        }

        /// <summary>
        /// State is compared as its int value because reports store State as an int.
        /// </summary>
        public List<Report> GetByCaseStudyIdAndState(string casestudyId, ReportState state)
        {
            return GetQueryable().Where(r => r.CaseStudyId.Equals(casestudyId) && r.State == (int)state).ToList();
        }

        /// <summary>
        /// Returns only the ids of reports whose CaseStudyId is in the list; an empty list matches
        /// nothing.
        /// </summary>
        public List<string> GetByCaseStudyIds(List<string> caseStudyIds)
        {
            return GetQueryable().Where(t => caseStudyIds.Contains(t.CaseStudyId)).Select(t => t.Id).ToList();
        }

        public PrintReportItem GetPrintReportItemById(string objectId)
        {
            // GetReportItemById throws NOT_FOUND for an unknown id, so the case study and patient
            // lookups run only for an existing report.
            var reportItem = GetReportItemById(objectId);
            var caseStudy = _caseStudyRepository.GetById(reportItem.CaseStudyId);
            var patient = _patientRepository.GetById(caseStudy.PatientId);
            return new PrintReportItem(caseStudy, patient, reportItem);
        }

        public ReportItem GetReportItemById(string id)
        {
            var report = GetById(id);
            if (report != null)
            {
                return GetReportItemByReport(report);
            }
            throw new MDataException(ErrorConstants.CommonMessage.NOT_FOUND);
        }

        /// <summary>
        /// As in GetItemByCaseStudyId, a null or empty doctor id is skipped like OBJECT_ID_EMPTY.
        /// </summary>
        public ReportItem GetReportItemByReport(Report report)
        {
            // Drafts are never consulted here: the content, UnSaved and Using always come from the
            // stored report, and CaseStudyId is always filled.
            var reportItem = new ReportItem();
            if (!string.IsNullOrEmpty(report.ApproveDoctor) && report.ApproveDoctor != Constants.OBJECT_ID_EMPTY && report.State >= (int)ReportState.Approving)
            {
                //duyet
                var user = _context.Users.AsQueryable().FirstOrDefault(u => u.Id.Equals(report.ApproveDoctor));
                reportItem.ApproveDoctor = user.GetFullName();
                reportItem.ApproveDoctorId = user.Id.ToString();
                if (report.State == (int)ReportState.Approved)
                {
                    reportItem.ApproveTime = string.Format(DateFormat.FORMAT_ddMMYYY_HHmmss, report.ApproveTime);
                }
            }
            if (!string.IsNullOrEmpty(report.ReadDoctor) && report.ReadDoctor != Constants.OBJECT_ID_EMPTY)
            {
                //sua
                var user = _context.Users.AsQueryable().FirstOrDefault(u => u.Id.Equals(report.ReadDoctor));
                reportItem.ReadDoctor = user.GetFullName();
                reportItem.ReadDoctorId = user.Id.ToString();
                if (report.State >= (int)ReportState.Reported)
                {
                    reportItem.ReadTime = string.Format(DateFormat.FORMAT_ddMMYYY_HHmmss, report.ReadTime);
                }
            }
            reportItem.Id = report.Id.ToString();//Id
            reportItem.CaseStudyId = report.CaseStudyId.ToString();//CasestudyId
            reportItem.Consultation = report.Consultation;//Hội chuẩn
            reportItem.Diagnose = report.Diagnose;//Chẩn Đoán
            reportItem.Discuss = report.Discuss;//Bàn luận
            reportItem.MicrobodyDescribe = report.MicrobodyDescribe;//Mô tả vi thể
            reportItem.Recommendation = report.Recommendation;//Đề NGhị
            reportItem.State = report.State;//Trang thái 
            reportItem.UnSaved = report.UnSaved;//Luu
            reportItem.Using = report.Using;//Sử dụng
            return reportItem;
        }

        public override Report Update(string id, Report report)
        {
            // Validation runs before the stored copy is read, so a report that names an unknown
            // doctor is rejected before any merge.
            if (!IsValidReport(report)) throw new MDataException(ErrorConstants.CommonMessage.INVALID_INFO);
            var item = this.GetById(id);
            // The incoming report wins except where it leaves a field blank. For example, if the
            // incoming ApproveDoctor is empty and the stored one is set, the stored id is kept;
            // OBJECT_ID_EMPTY does not count as blank here.
            if (report.ApproveDoctor == string.Empty && item.ApproveDoctor != string.Empty) report.ApproveDoctor = item.ApproveDoctor;
            if (!report.ApproveTime.HasValue) report.ApproveTime = item.ApproveTime;
            if (!report.ReadTime.HasValue) report.ReadTime = item.ReadTime;
            if (report.ReadDoctor == string.Empty && item.ReadDoctor != string.Empty) report.ReadDoctor = item.ReadDoctor;
            // The save is keyed by report.Id, and the merged incoming object is returned as it is,
            // without a fresh read.
            base.Update(report.Id, report);
            return report;
        }

        /// <summary>
        /// A doctor id other than OBJECT_ID_EMPTY must belong to an existing user; any other id
        /// fails the update with INVALID_INFO. An empty id passes, and Update fills it from the
        /// stored copy.
        /// </summary>
        private bool IsValidReport(Report report)
        {
            if (report.ReadDoctor != string.Empty && report.ReadDoctor != Constants.OBJECT_ID_EMPTY && _usersRepository.GetById(report.ReadDoctor) == null) return false;
            if (report.ApproveDoctor != string.Empty && report.ApproveDoctor != Constants.OBJECT_ID_EMPTY && _usersRepository.GetById(report.ApproveDoctor) == null) return false;
            return true;
        }

        /// <summary>
        /// Uses the same filter as GetItemByCaseStudyId but returns the raw Report entities.
        /// </summary>
        public List<Report> GetByCaseStudyId(string casestudyId)
        {
            return GetQueryable().Where(t => t.CaseStudyId == casestudyId).ToList();
        }
    }
}
