/*
 * Every Save overload ends in Insert, which writes one LogObject through the log repository.
 * Overloads without a username and user id take them from the signed-in user through IUserService.
 * Overloads given only a case study id leave visit code, patient name and patient code empty.
 * Patient name and code prefer the Patient argument and fall back to the values held on the case
 * study.
 */
using DPSApi.Helper;
using Models;
using MongoDB.Bson;
using Repository.IRepository;
using static Utilities.Constants;

namespace Helpers
{
    /// <summary>
    /// Writes the audit log of a case study: who did what, copying the case study's and patient's
    /// names as they are now.
    /// </summary>
    public class LogService : ILogService
    {
        private readonly ILogRepository _logRepository;
        private readonly IUserService _userService;

        public LogService(ILogRepository logRepository, IUserService userService)
        {
            _logRepository = logRepository;
            _userService = userService;
        }

        public void Save(CaseStudy casestudy, Patient patient, LogType logType, string info, string otherInfo, string reportVersion, string relatedObject)
        {
            // The patient id prefers the patient's own id and falls back to the case study's
            // PatientId; both may be null.
            Insert(casestudy, casestudy?.Id, _userService.GetUsernameOnline(), _userService.GetUserIdOnline(), patient, patient?.Id ?? casestudy?.PatientId, logType, info, otherInfo, reportVersion, relatedObject);
        }

        public void Save(CaseStudy casestudy, LogType logType, string info, string otherInfo, string reportVersion, string relatedObject)
        {
            // With no patient, the names come from the case study alone.
            Save(casestudy, (Patient)null, logType, info, otherInfo, reportVersion, relatedObject);
        }

        public void Save(CaseStudy casestudy, string username, string userId, Patient patient, LogType logType, string info, string otherInfo, string relatedObject)
        {
            // The user is taken as given, not from the signed-in user, and no report version is
            // stored.
            Insert(casestudy, casestudy?.Id, username, userId, patient, patient?.Id ?? casestudy?.PatientId, logType, info, otherInfo, null, relatedObject);
        }

        public void Save(CaseStudy casestudy, Patient patient, LogType logType, string info, string otherInfo, string relatedObject)
        {
            Save(casestudy, patient, logType, info, otherInfo, null, relatedObject);
        }

        public void Save(string casestudyId, string username, string userId, string patientId, LogType logType, string info, string otherInfo, string relatedObject)
        {
            // Without a CaseStudy object, VisitCode, PatientName and PatientCode stay null.
            Insert(null, casestudyId, username, userId, null, patientId, logType, info, otherInfo, null, relatedObject);
        }

        public void Save(CaseStudy casestudy, string patientId, LogType logType, string info, string otherInfo, string relatedObject)
        {
            // patientId is stored as given, while the names still come from the case study.
            Insert(casestudy, casestudy?.Id, _userService.GetUsernameOnline(), _userService.GetUserIdOnline(), null, patientId, logType, info, otherInfo, null, relatedObject);
        }

        public void Save(string casestudyId, LogType logType, string info, string otherInfo, string relatedObject)
        {
            // Delegates to the id-only overload with the signed-in user's name and id.
            Save(casestudyId, _userService.GetUsernameOnline(), _userService.GetUserIdOnline(), null, logType, info, otherInfo, relatedObject);
        }

        private void Insert(CaseStudy casestudy, string casestudyId, string username, string userId, Patient patient, string patientId,
            LogType logType, string info, string otherInfo, string reportVersion, string relatedObject)
        {
            _logRepository.Add(new LogObject
            {
                CasestudyId = casestudyId,
                VisitCode = casestudy?.VisitCode,
                PatientId = patientId,
                PatientName = patient?.PatientsName ?? casestudy?.PatientName,
                PatientCode = patient?.PatientCode ?? casestudy?.PatientCode,
                UserId = userId,
                Username = username,
                LogType = logType,
                Info = info,
                OtherInfo = otherInfo,
                ReportVersionId = ObjectIdOrNull(reportVersion),
                RelatedObject = ObjectIdOrNull(relatedObject)
            });
        }

        /// <summary>
        /// Callers pass "" or free text where no object is related; only an ObjectId is stored.
        /// </summary>
        private static string ObjectIdOrNull(string id)
        {
            // TryParse accepts only a 24-character hex string. null, "" or "abc" give null, while
            // a valid id is kept as the same string.
            return ObjectId.TryParse(id, out _) ? id : null;
        }
    }
}
