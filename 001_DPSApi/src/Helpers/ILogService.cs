/*
 * Audit-log contract with seven Save overloads. They differ in how the case study, patient and
 * user are passed, either as loaded objects, as id strings, or with username and user id given
 * explicitly. They also differ in whether a report version is included. Every overload takes a
 * LogType, an info text, other info and a related object.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Http;
using Models;
using Repository.IRepository;
using Utilities;
using static Utilities.Constants;
using Utilities.Extension;

namespace Helpers
{
    public interface ILogService
    {
        /// <summary>
        /// VisitController calls this overload with seven arguments: empty otherInfo and
        /// reportVersion, and OBJECT_ID_EMPTY as relatedObject. The extra reportVersion parameter
        /// separates this overload from the six-parameter one below.
        /// </summary>
        void Save(
            CaseStudy casestudy, Patient patient,
            LogType logType,
            string info,
            string otherInfo,
            string reportVersion,
            string relatedObject
        );
        void Save(
            CaseStudy casestudyId,
            LogType logType,
            string info,
            string otherInfo,
            string reportVersion,
            string relatedObject
       );
        void Save(
            CaseStudy casestudy, string username, string userId, Patient patient, 
            LogType logType, 
            string info, 
            string otherInfo, 
            string relatedObject
        );
        void Save(
            CaseStudy casestudy, Patient patient,
            LogType logType,
            string info,
            string otherInfo,
            string relatedObject
        );

        /// <summary>
        /// Takes only ids and names, so it can be called without a loaded CaseStudy or Patient.
        /// </summary>
        void Save(
            string casestudyId, string username, string userId, string patientId,
            LogType logType,
            string info,
            string otherInfo,
            string relatedObject
        );
        void Save(
            CaseStudy casestudy, string patientId,
            LogType logType,
            string info,
            string otherInfo,
            string relatedObject
        );
        void Save(
            string casestudyId,
            LogType logType,
            string info,
            string otherInfo,
            string relatedObject
        );
    }
}
