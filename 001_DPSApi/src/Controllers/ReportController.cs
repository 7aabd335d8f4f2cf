/*
 * Serves HTTP endpoints that create, lock, save, approve, unapprove, discard and check the reports
 * of a case study, moving each report through the ReportState values. A report's Using field holds
 * the username of whoever has it open and acts as an edit lock, while OldState keeps the state a
 * discard returns to. Each transition copies a state onto the case study and is logged through
 * _logService, most also as a ReportLog row; approval also stores a ReportVersion and rebuilds the
 * case study conclusion. A client opens a report with SaveNewReport, ReadingReport or
 * ApprovingReport, then closes it with Update_ReadReport, Approve or DiscardReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DPSApi.Helper;
using DPSApi.Helpers;
using log4net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Models;
using Models.ItemView;
using Models.Request;
using Repository;
using Repository.IRepository;
using Utilities;
using Utilities.Extension;
using static Utilities.Constants;

namespace DPSApi.Controllers
{

    /// <summary>
    /// Routed under api/Report. Every return path hands back a Result inside an HTTP 200 response,
    /// so a refusal or failure is told apart by the Result's contents rather than by the status
    /// code.
    /// </summary>
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class ReportController : ControllerBase
    {
        private readonly IReportRepository _reportRepository;
        private readonly IPatientRepository _patientRepository;
        private readonly IUsersRepository _usersRepository;
        private readonly IReportLogRepository _reportLogRepository;
        private readonly IReportVersionRepository _reportVersionRepository;
        private readonly IDraftReportRepository _draftReportRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly ISharedCasestudyRepository _sharedCasestudyRepository;
        private readonly global::Helpers.ILogService _logService;
        private readonly IUserService _userService;
        private IOptions<AppSettings> _setting;
        private readonly IWebHostEnvironment _webHostEnvironment;
        private readonly IHL7HelperService _hl7HelperService;
        /// <summary>
        /// log4net logger used only to record exceptions at Fatal level in the catch blocks.
        /// </summary>
        private readonly ILog log =
            LogManager.GetLogger(typeof(ReportController));
        public ReportController(IOptions<AppSettings> setting,
            IReportRepository reportRepository
            , IReportLogRepository reportLogRepository
            , IWebHostEnvironment webHostEnvironment,
            IReportVersionRepository reportVersionRepository,
            ICaseStudyRepository caseStudyRepository,
            IDraftReportRepository draftReportRepository,
            global::Helpers.ILogService logService,
            ISharedCasestudyRepository sharedCasestudyRepository,
            IPatientRepository patientRepository,
            IUsersRepository usersRepository,
            IUserService userService,
            IHL7HelperService hl7HelperService)
        {
            _setting = setting;
            _reportRepository = reportRepository;
            _reportLogRepository = reportLogRepository;
            _webHostEnvironment = webHostEnvironment;
            _reportVersionRepository = reportVersionRepository;
            _caseStudyRepository = caseStudyRepository;
            _draftReportRepository = draftReportRepository;
            _logService = logService;
            _patientRepository = patientRepository;
            _usersRepository = usersRepository;
            _sharedCasestudyRepository = sharedCasestudyRepository;
            _userService = userService;
            _hl7HelperService = hl7HelperService;
        }

        /// <summary>
        /// Returns every report item of the case study as built by the repository; the
        /// ShareAuthorize attribute carries the three roles allowed to call it.
        /// </summary>
        [Route("CaseStudy/{caseStudyId}"), HttpGet]
        [ShareAuthorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetReportByCaseStudyId(string caseStudyId)
        {
            var reports = _reportRepository.GetItemByCaseStudyId(caseStudyId);
            return Ok(new Result(true, reports));
        }

        /// <summary>
        /// Has no authorization attribute of its own. The shared-link repository turns the token
        /// into a case study id, and a null or empty id means the link is no longer accepted, which
        /// is answered with a message instead of reports.
        /// </summary>
        [Route("Token/{token}"), HttpGet]
        public ActionResult GetReportByToken(string token)
        {
            var caseStudyId = _sharedCasestudyRepository.CheckValidSharedLinkByToken(token);
            if (caseStudyId.IsNullOrEmpty())
            {
                return Ok(new Result("Link chia sẻ không còn hợp lệ"));
            }
            var reports = _reportRepository.GetItemByCaseStudyId(caseStudyId);
            return Ok(new Result(true, reports));
        }

        /// <summary>
        /// Opens a brand-new report for editing by the calling doctor. OldState None marks it as
        /// never saved, so DiscardReport deletes it instead of restoring a state, and Using set to
        /// the caller locks it against other users until a save or discard.
        /// </summary>
        [HttpPost, global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc")]
        public ActionResult SaveNewReport([FromBody]ReportRequest request)
        {
            if (!ModelState.IsValid)
            {
                // An invalid body is answered with a Result built from ModelState before any
                // lookup or write.
                return Ok(new Result(ModelState));
            }
            try
            {
                string username = _userService.GetUsernameOnline();
                string doctorId = _userService.GetUserIdOnline();
                // Both lookups run before anything is written; the patient record is needed only
                // for the log entry.
                var caseStudy = _caseStudyRepository.GetById(request.CaseStudyId);
                var patient = _patientRepository.GetById(caseStudy.PatientId);
                Report report = new Report()
                {
                    CaseStudyId = request.CaseStudyId,
                    ReadDoctor = doctorId,
                    State = (int)ReportState.Reading,
                    OldState = (int)ReportState.None,
                    UnSaved = true,
                    Using = username
                };
                // Add returns the stored report, whose Id the draft and the log entry need, so the
                // draft can only be built after this call.
                Report newReport = _reportRepository.Add(report);
                // The draft keeps the text being edited apart from the report's own text fields,
                // which this method leaves unset.
                DraftReport draftReport = new DraftReport()
                {
                    ReportId = newReport.Id,
                    Consultation = request.Consultation,
                    Diagnose = request.Consultation,
                    Discuss = request.Discuss,
                    MicrobodyDescribe = request.MicrobodyDescribe,
                    Recommendation = request.Recommendation
                };
                // The case study mirrors the report's Reading state.
                caseStudy.State = (int)ReportState.Reading;
                _caseStudyRepository.Update(caseStudy.Id, caseStudy);
                _draftReportRepository.Add(draftReport);
                _logService.Save(caseStudy, patient, LogType.AddReport, "Thêm báo cáo", "", Constants.OBJECT_ID_EMPTY, newReport.Id);
                var reportResult = _reportRepository.GetReportItemByReport(report);
                return Ok(new Result(true, reportResult));
            }
            catch (MDataException e)
            {
                return Ok(new Result(e.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        /// <summary>
        /// Saves the edited text. An approved report, or one locked by another user, is refused.
        /// Approving keeps its state but needs the approve role. Every other state becomes
        /// Reported, with the lock released and any approver cleared.
        /// </summary>
        [Route("Read/{reportId}"), HttpPost, global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc")]
        public ActionResult Update_ReadReport([FromBody]UpdateReportRequest request, string reportId)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            string userId = _userService.GetUserIdOnline();
            string username = _userService.GetUsernameOnline();
            // The lookup and the user reads sit outside the try, so only the steps after them are
            // turned into Result messages by the catch blocks.
            var report = _reportRepository.GetById(reportId);
            if (report == null)
            {
                return Ok(new Result("Không tồn tại báo cáo"));
            }
            try
            {
                var caseStudy = _caseStudyRepository.GetById(report.CaseStudyId);
                if (report.State == (int)ReportState.Approved)
                {
                    return Ok(new Result("Báo cáo đã được duyệt"));
                }
                // Lock check: an empty Using means nobody holds the report, and the caller's own
                // username means the caller does; any other name refuses the save.
                if (!report.Using.IsNullOrEmpty() && !report.Using.Equals(username))
                {
                    return Ok(new Result("Báo cáo đang được BS " + report.Using + " chỉnh sửa."));
                }
                string caseStudyId = report.CaseStudyId;
                report.MicrobodyDescribe = request.MicrobodyDescribe;
                report.Diagnose = request.Diagnose;
                report.Discuss = request.Discuss;
                report.Recommendation = request.Recommendation;
                report.Consultation = request.Consultation;
                // Cleared on every save in both branches, whatever approval the report had before.
                report.ApproveTime = null;
                report.UnSaved = false;
                
                // Example: the report was opened by ApprovingReport, so its state is Approving. A
                // caller with the role 'Bác sĩ duyệt' saves, becomes ApproveDoctor and keeps the
                // lock, and OldState Approving makes a later discard return here rather than to
                // Reported.
                if ((report.State == (int)ReportState.Approving))
                {
                    var roles = _userService.GetRoles();
                    var approveRole = roles.Where(r => r.Equals("Bác sĩ duyệt")).FirstOrDefault();
                    if (approveRole != null)
                    {
                        report.ApproveDoctor = userId;
                        report.OldState = (int)ReportState.Approving;
                        report.State = (int)ReportState.Approving;
                        report.Using = username;
                    }
                    else
                    {
                        return Ok(new Result("Bạn không có quyền lưu báo cáo khi trạng thái Đang duyệt"));
                    }
                }
                else
                {
                    // Example: the reader saves a Reading report; it becomes Reported with
                    // OldState Reported, ReadTime now, the approver reset to OBJECT_ID_EMPTY and
                    // Using emptied, so the lock is released and ReadingReport or ApprovingReport
                    // can take it again.
                    report.ReadDoctor = userId;
                    report.ReadTime = DateTime.Now;
                    report.ApproveDoctor = Constants.OBJECT_ID_EMPTY;
                    report.OldState = (int)ReportState.Reported;
                    report.State = (int)ReportState.Reported;
                    report.Using = "";
                }                                               
                _logService.Save(caseStudy, LogType.Read, "Lưu báo cáo", "", Constants.OBJECT_ID_EMPTY, reportId);
                // The case study is set to Reported in both branches, including when the report
                // itself stays Approving.
                caseStudy.State = (int)ReportState.Reported;
                var newCaseStudy = _caseStudyRepository.Update(caseStudyId, caseStudy);
                var newReport = _reportRepository.Update(report.Id, report);
                var reportResult = _reportRepository.GetReportItemByReport(report);
                return Ok(new Result(true, reportResult));
            }
            catch (MDataException e)
            {
                return Ok(new Result(e.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Takes the edit lock for reading. It needs a free lock and a state of Reported, or of
        /// Approved with the caller as approver, and in both cases the caller must be ReadDoctor.
        /// Example: a report read and approved by the same doctor passes for that doctor, while an
        /// approver who is not its reader fails here and goes through ApprovingReport instead.
        /// </summary>
        [Route("Reading/{reportId}"), HttpGet, global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc")]
        public ActionResult ReadingReport(string reportId)
        {
            var report = _reportRepository.GetById(reportId);
            string username = _userService.GetUsernameOnline();
            string userId = _userService.GetUserIdOnline();
            if (report == null)
            {
                return Ok(new Result("Không tồn tại báo cáo"));
            }
            var caseStudy = _caseStudyRepository.GetById(report.CaseStudyId);
            // A held lock ends the call with a message naming its holder.
            if (report.Using.IsNullOrEmpty())
            {
                if (report.State == (int)ReportState.Reported || (report.State == (int)ReportState.Approved && userId.Equals(report.ApproveDoctor.ToString())))
                {
                    if (userId.Equals(report.ReadDoctor.ToString()) )
                    {
                        // OldState is left as it was, so a later DiscardReport restores whatever
                        // OldState the last save or approval recorded.
                        report.State = (int)ReportState.Reading;
                        report.Using = username;
                        report.UnSaved = true;
                        report.ReadDoctor = userId;
                        var newReport = _reportRepository.Update(reportId, report);
                        caseStudy.State = (int)ReportState.Reading;
                        var newCaseEtudy = _caseStudyRepository.Update(report.CaseStudyId, caseStudy);
                        ReportLog reportLog = new ReportLog
                        {
                            ReportId = reportId,
                            Info = "Đang đọc báo cáo",
                            Username = username,
                            ReportVersionId = Constants.OBJECT_ID_EMPTY
                        };
                        _logService.Save(caseStudy, LogType.AddReport, "Đang đọc báo cáo", "", Constants.OBJECT_ID_EMPTY, reportId);
                        var reportlog = _reportLogRepository.Add(reportLog);
                        return Ok(new Result(true));
                    }
                }
                // Any failed condition above, including a caller who is not ReadDoctor, gets this
                // same refusal.
                return Ok(new Result("Bạn không được sửa báo cáo này."));
            }
            return Ok(new Result("Báo cáo đang được BS " + report.Using + " chỉnh sửa."));
        }

        /// <summary>
        /// Takes the edit lock for approving. The route starts with '/', so ASP.NET Core uses it as
        /// written instead of combining it with the controller's route prefix.
        /// </summary>
        [Route("/api/Report/Approving/{reportId}"), HttpGet, global::Helpers.Authorize("Bác sĩ duyệt")]
        public ActionResult ApprovingReport(string reportId)
        {
            var report = _reportRepository.GetById(reportId);
            // The null-conditional read is needed because the null check on report comes only
            // after the user lookups.
            string caseStudyId = report?.CaseStudyId;
            string username = _userService.GetUsernameOnline();
            string doctorId = _userService.GetUserIdOnline();
            if (report == null)
            {
                return Ok(new Result("Không tồn tại báo cáo"));
            }
            // Here a Using of only whitespace also counts as a free lock.
            if (string.IsNullOrWhiteSpace(report.Using))
            {
                // Allowed for any Reported report, or for an Approved one whose approver is the
                // caller but not its reader. Example: reader A, approver B; B may reopen it here,
                // while a doctor who both read and approved it must use ReadingReport.
                if (report.State == (int)ReportState.Reported || (report.State == (int)ReportState.Approved && report.ApproveDoctor.Equals(doctorId) && !report.ReadDoctor.Equals(doctorId)))
                {
                    CaseStudy caseStudy = _caseStudyRepository.GetById(caseStudyId);
                    ReportLog reportLog = new ReportLog
                    {
                        ReportId = reportId,
                        Info = "Đang duyệt báo cáo",
                        Username = username,
                        ReportVersionId = Constants.OBJECT_ID_EMPTY
                    };
                    _logService.Save(caseStudy, Utilities.Constants.LogType.ApprovingReport, "Đang duyệt báo cáo", username, Utilities.Constants.OBJECT_ID_EMPTY, reportId);

                    // As in ReadingReport, OldState is kept so a discard can undo this step.
                    report.State = (int)ReportState.Approving;
                    report.Using = username;
                    report.UnSaved = true;
                    caseStudy.State = (int)ReportState.Approving;
                    var newreport = _reportRepository.Update(report.Id, report);
                    var newcaseStudy = _caseStudyRepository.Update(caseStudy.Id, caseStudy);
                    var newreportlog = _reportLogRepository.Add(reportLog);
                    return Ok(new Result(true));
                }
                return Ok(new Result("Bạn không không thể duyệt báo cáo này."));
            }
            return Ok(new Result("Báo cáo đang được BS " + report.Using + " chỉnh sửa."));
        }

        /// <summary>
        /// Writes the submitted text and approves the report in one call, then stores a version,
        /// rebuilds the case study conclusion and, for HIS case studies, hands the result to the
        /// HL7 helper.
        /// </summary>
        [Route("ApproveReport/{reportId}"), HttpPost, global::Helpers.Authorize("Bác sĩ duyệt")]
        public ActionResult Approve([FromBody]UpdateReportRequest approveReport, string reportId)
        {
            var report = _reportRepository.GetById(reportId);
            string caseStudyId = report?.CaseStudyId;
            string username = _userService.GetUsernameOnline();
            string doctorId = _userService.GetUserIdOnline();
            if (report == null)
            {
                return Ok(new Result("Không tồn tại báo cáo"));
            }
            if (report.State == (int)ReportState.Approved)
            {
                return Ok(new Result("Báo cáo đã duyệt"));
            }
            // Accepted when the caller is ReadDoctor of a Reading report (its lock is not
            // compared), holds the lock of an Approving report, or the report is Reported, with no
            // lock check in that case.
            if ((report.State == (int)ReportState.Reading && report.ReadDoctor.ToString().Equals(doctorId))
                || (report.State == (int)ReportState.Approving && (report.Using.Equals(username) ))
                || (report.State == (int)ReportState.Reported)
                )
            {
                report.MicrobodyDescribe = approveReport.MicrobodyDescribe;
                report.Diagnose = approveReport.Diagnose;
                report.Discuss = approveReport.Discuss;
                report.Recommendation = approveReport.Recommendation;
                report.Consultation = approveReport.Consultation;
                // A report approved without a recorded reader gets the approver as reader too, and
                // ReadTime is filled only if never set, so an earlier reading time is kept.
                if (report.ReadDoctor == Constants.OBJECT_ID_EMPTY)
                {
                    report.ReadDoctor = doctorId;
                }
                if (!report.ReadTime.HasValue)
                {
                    report.ReadTime = DateTime.Now;
                }
                report.ApproveDoctor = doctorId;
                report.ApproveTime = DateTime.Now;
                // OldState Approved makes a later discard come back to Approved, and emptying
                // Using releases the lock.
                report.OldState = (int)ReportState.Approved;
                report.State = (int)ReportState.Approved;
                report.UnSaved = false;
                report.Using = "";               

                ReportVersion reportVersion = report.ConvertToReportVersion();
                var newReport = _reportRepository.Update(reportId, report);
                // The stored version's Id links the ReportLog row and the log entry to this
                // approval.
                ReportVersion newReportVersion = _reportVersionRepository.SaveReportVersion(report);
                var reportResult = _reportRepository.GetReportItemByReport(report);
                ReportLog reportLog = new ReportLog
                {
                    ReportId = reportId,
                    Info = "Duyệt báo cáo",
                    Username = username,
                    ReportVersionId = newReportVersion.Id
                };
                var caseStudy = _caseStudyRepository.GetById(report.CaseStudyId);
                var newreportlog = _reportLogRepository.Add(reportLog);
                // This state is not saved on its own: UpdateConlusionCaseStudy persists the case
                // study, so the assignment must come before that call.
                caseStudy.State = (int)ReportState.Approved;
                UpdateConlusionCaseStudy(caseStudy);

                var patient = _patientRepository.GetById(caseStudy.PatientId);
                // Only case studies whose CSType equals Constants.From.HIS have the approved
                // report and patient passed to the HL7 helper.
                if (caseStudy.CSType.Equals(Constants.From.HIS))
                {
                    _hl7HelperService.UpdateResult(caseStudy,report,patient);
                }
                
                _logService.Save(caseStudy, LogType.ApprovedReport, "Duyệt báo cáo", "", newReportVersion.Id, reportId);
                return Ok(new Result(true, reportResult));
            }
            // Reached when none of the three cases hold; the message names the current lock
            // holder, which may be empty.
            return Ok(new Result(report.Using + " đang đọc duyệt báo cáo"));
        }

        /// <summary>
        /// Reverts an Approved report to Reported; only its recorded approver may do this.
        /// </summary>
        [Route("UnApprove/{reportId}"), HttpGet, global::Helpers.Authorize("Bác sĩ duyệt")]
        public ActionResult UnApprove(string reportId)
        {
            try
            {
                var report = _reportRepository.GetById(reportId);
                string caseStudyId = report?.CaseStudyId;

                string username = _userService.GetUsernameOnline();
                string doctorId = _userService.GetUserIdOnline();
                if (report == null)
                {
                    return Ok(new Result("Không tồn tại báo cáo"));
                }
                string approveDoctorId = report.ApproveDoctor;
                if (doctorId.ToString().Equals(approveDoctorId) && report.State == (int)ReportState.Approved)
                {
                    var caseStudy = _caseStudyRepository.GetById(report.CaseStudyId);
                    // The case study state is saved later by UpdateConlusionCaseStudy, not here.
                    caseStudy.State = (int)ReportState.Reported;
                    report.Using = "";
                    report.State = (int)ReportState.Reported;
                    report.OldState = (int)ReportState.Reported;
                    // UnSaved true and an emptied approver leave the report open for a new save or
                    // approval, with OldState Reported as the discard target.
                    report.UnSaved = true;
                    report.ApproveTime = null;
                    report.ApproveDoctor = Constants.OBJECT_ID_EMPTY;
                    // The report is saved as Reported before the conclusion is rebuilt, and that
                    // rebuild gathers only Approved reports.
                    var newReport = _reportRepository.Update(report.Id, report);

                    ReportLog reportLog = new ReportLog
                    {
                        ReportId = reportId,
                        Info = "Hủy duyệt báo cáo",
                        Username = username,
                        ReportVersionId = Constants.OBJECT_ID_EMPTY
                    };
                    var newreportlog = _reportLogRepository.Add(reportLog);
                    _logService.Save(caseStudy, LogType.AddReport, "Hủy duyệt báo cáo", "", Constants.OBJECT_ID_EMPTY, reportId);
                    // If a draft exists its State flag is set to true; a missing draft is skipped.
                    var draftReport = _draftReportRepository.GetByReportId(reportId);
                    if (draftReport != null)
                    {
                        draftReport.State = true;
                        _draftReportRepository.Update(draftReport.Id, draftReport);
                    }
                    UpdateConlusionCaseStudy(caseStudy);
                    var reportResult = _reportRepository.GetReportItemByReport(report);
                    return Ok(new Result(true, reportResult));
                }
                return Ok(new Result("Bạn không phải là bác sĩ duyệt báo cáo này"));
            }
            catch (MDataException e)
            {
                // Unlike SaveNewReport and Update_ReadReport, data errors here are also logged
                // before their message is returned.
                log.Fatal(e);
                return Ok(new Result(e.Message));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Drops unsaved edits; a report locked by another user is refused. A report that was once
        /// saved (OldState not None) returns to OldState and its draft is reset to the stored text.
        /// A never-saved report is deleted together with its draft.
        /// </summary>
        [Route("Discard/{reportId}"), HttpGet, global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc")]
        public ActionResult DiscardReport(string reportId)
        {
            var report = _reportRepository.GetById(reportId);
            if (report == null)
            {
                return Ok(new Result("Không tồn tại báo cáo"));
            }
            string username = _userService.GetUsernameOnline();
            // Same lock rule as Update_ReadReport: an empty Using or the caller's own name passes.
            if (!report.Using.IsNullOrEmpty() && !report.Using.Equals(username))
            {
                return Ok(new Result("Báo cáo đang được BS " + report.Using + " chỉnh sửa."));
            }
            string caseStudyId = report.CaseStudyId;
            var caseStudy = _caseStudyRepository.GetById(caseStudyId);
            if (caseStudy == null)
            {
                return Ok(new Result("Không tồn tại ca khám"));
            }
            // Within this controller OldState None is set only by SaveNewReport and replaced by
            // the first save or approval, so this test separates reports stored at least once from
            // new ones.
            if (report.OldState != (int)ReportState.None)
            {
                report.State = report.OldState;
                report.Using = "";
                _reportRepository.Update(reportId, report);
                var draftReport = _draftReportRepository.GetByReportId(reportId);
                if (draftReport != null)
                {
                    // The draft is overwritten with the report's last saved text, so the next
                    // editing session starts from it rather than from the dropped edits.
                    draftReport.Consultation = report.Consultation;
                    draftReport.Diagnose = report.Diagnose;
                    draftReport.Discuss = report.Discuss;
                    draftReport.MicrobodyDescribe = report.MicrobodyDescribe;
                    draftReport.Recommendation = report.Recommendation;
                    _draftReportRepository.Update(draftReport.Id, draftReport);
                }
            }
            else
            {
                // Example: a report created by SaveNewReport and never saved is removed along with
                // its draft.
                _reportRepository.Delete(report);
                _draftReportRepository.DeleteByReportId(reportId);
            }
            ReportLog reportLog = new ReportLog
            {
                ReportId = reportId,
                Info = "Hủy chỉnh sửa báo cáo",
                Username = username,
                ReportVersionId = Constants.OBJECT_ID_EMPTY
            };
            _logService.Save(caseStudy, LogType.AddReport, "Hủy chỉnh sửa báo cáo", "", Constants.OBJECT_ID_EMPTY, reportId);
            _reportLogRepository.Add(reportLog);
            // The case study state is not restored from anything kept here; the repository
            // computes it for the case study after the change, and that result is saved.
            CaseStudyDiscardReport caseStudyStateDiscard = _reportRepository.CaseStudyStateDiscard(caseStudyId);
            caseStudy.State = caseStudyStateDiscard.State;
            var newcase = _caseStudyRepository.Update(caseStudyId, caseStudy);
            var reportResult = _reportRepository.GetReportItemByReport(report);
            return Ok(new Result(true, reportResult));
        }

        /// <summary>
        /// Tells the client whether the caller may open the report, changing nothing. On success
        /// JsonData holds either a message or the code 1 or 3; refusals add an ErrorObject instead.
        /// Code 1 comes in the reader cases that ReadingReport checks and code 3 in the approver
        /// cases that ApprovingReport checks, though the lock is not examined here.
        /// </summary>
        [Route("Check/{reportId}"), HttpGet, global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc")]
        public ActionResult CheckReport(string reportId)
        {
            var report = _reportRepository.GetById(reportId);
            string caseStudyId = report?.CaseStudyId;

            string username = _userService.GetUsernameOnline();
            string doctorId = _userService.GetUserIdOnline();
            if (report == null)
            {
                return Ok(new Result("Không tồn tại báo cáo"));
            }
            var caseStudy = _caseStudyRepository.GetById(caseStudyId);
            if (caseStudy == null)
            {
                return Ok(new Result("Không tồn tại ca khám"));
            }
            Result result = new Result();
            // isValid starts false, so only a matching case below sets it.
            bool isValid = false;
            ErrorObject error = new ErrorObject();
            switch (report.State)
            {
                // A Reading report is accepted only for its ReadDoctor, and JsonData then carries
                // a message naming the lock holder rather than a code.
                case (int)ReportState.Reading:
                    if (report.ReadDoctor.ToString().Equals(doctorId))
                    {
                        isValid = true;
                        result.JsonData = report.Using + " đang sửa báo cáo !!!";
                    }
                    else
                    {
                        error.ErrorMessage = report.Using + " đang sửa báo cáo !!!";
                        result.Errors.Add(error);
                    }
                    break;
                case (int)ReportState.Reported:
                    if (report.ReadDoctor.ToString().Equals(doctorId))
                    {
                        isValid = true;
                        result.JsonData = 1;
                        break;
                    }
                    // Any caller with the role 'Bác sĩ duyệt' who is not the reader gets code 3.
                    if (_userService.GetRoles().Contains("Bác sĩ duyệt"))
                    {
                        isValid = true;
                        result.JsonData = 3;
                        break;
                    }
                    error.ErrorMessage = "Bạn không phải bác sĩ đọc báo cáo đang sửa báo cáo !!!";
                    result.Errors.Add(error);
                    break;
                case (int)ReportState.Approving:
                    if (report.Using.ToString().Equals(username))
                    {
                        isValid = true;
                        result.JsonData = report.Using + " đang duyệt báo cáo !!!";
                    }
                    else
                    {
                        error.ErrorMessage = report.Using + " đang duyệt báo cáo !!!";
                        result.Errors.Add(error);
                    }
                    break;
                case (int)ReportState.Approved:
                    // Example: reader and approver both the caller gives 1; approver only gives 3;
                    // anyone else is refused.
                    if (report.ReadDoctor.Equals(doctorId) && report.ApproveDoctor.Equals(doctorId))
                    {
                        isValid = true;
                        result.JsonData = 1;
                        break;
                    }
                    if (report.ApproveDoctor.Equals(doctorId) && !report.ReadDoctor.Equals(doctorId))
                    {
                        isValid = true;
                        result.JsonData = 3;
                        break;
                    }
                    error.ErrorMessage = "Báo cáo đã duyệt, bạn không có quyền sửa báo cáo";
                    result.Errors.Add(error);
                    break;
                // Any other state, such as None, ends with IsValid false and no error entry.
                default:
                    break;
            }
            result.IsValid = isValid;
            return Ok(result);

        }

        /// <summary>
        /// Rebuilds the case study's Conclusion from the Diagnose text of all its Approved reports
        /// and saves the case study, carrying along any State the caller set. Example: approved
        /// diagnoses '&lt;b&gt;A&lt;/b&gt;' and 'B' give 'A; B; ' with the trailing separator kept;
        /// no approved reports give an empty conclusion.
        /// </summary>
        private void UpdateConlusionCaseStudy(CaseStudy caseStudy)
        {
            List<Report> reports = _reportRepository.GetByCaseStudyIdAndState(caseStudy.Id, ReportState.Approved);
            
            string conclusion = "";
            foreach (var report in reports) {
                // Null or empty diagnoses are skipped and add no separator.
                if (!string.IsNullOrEmpty(report.Diagnose)) {
                    // The regex removes anything written as tags but leaves HTML entities such as
                    // &nbsp; as they are.
                    string diagnoseText = Regex.Replace(report.Diagnose, "<[^>]*>", string.Empty);
                    conclusion = conclusion + diagnoseText + "; ";
                }
            }
            // ConclusionUnsigned holds the same text passed through Utilities.ConvertToUnSign.
            var conclusionUnSign = Utilities.Utilities.ConvertToUnSign(conclusion);
            caseStudy.Conclusion = conclusion;
            caseStudy.ConclusionUnsigned = conclusionUnSign;
            _caseStudyRepository.Update(caseStudy.Id, caseStudy);
        }
    }
}
