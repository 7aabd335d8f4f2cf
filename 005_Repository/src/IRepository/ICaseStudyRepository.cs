using System.Collections.Generic;
using Models;
using Models.ItemView;
using Models.Request;
using MongoDB.Driver;
using System.Threading.Tasks;
using Utilities;

namespace Repository.IRepository
{
    /// <summary>
    /// Case-study data access on top of the base repository. It covers filtered, exported and
    /// labelled listings that report a total through a ref parameter, and lookups by id, patient,
    /// OBR code, visit code and cassette. It also holds migration routines, builders of WriteModel
    /// commands for bulk updates, cloning, and cassette tracking for a pathology technique.
    /// </summary>
    public interface ICaseStudyRepository : IRepository<CaseStudy>
    {
        string CreateTemporaryCaseStudy();
        /// <summary>
        /// total is ref, so the caller must assign it before the call. userId is optional and
        /// defaults to null.
        /// </summary>
        List<StudyByFilterItem> GetListByFilter(GetCaseStudysRequest request, ref int total, string userId = null);
        /// <summary>
        /// The same filter list feeds GetListToExportDynamic. The two differ only in result type,
        /// and all dates are passed as strings.
        /// </summary>
        List<StudyByExportItem> GetListToExport(string patientName, string patientCode, string requestType, string dateScanedFrom, string dateScanedTo, string dateApproveFrom, string dateApproveTo, string state,string conclusion,string diagnose,string specimensCode, ref int total);
        List<CasestudyExportItem> GetListToExportDynamic(string patientName, string patientCode, string requestType, string dateScanedFrom, string dateScanedTo, string dateApproveFrom, string dateApproveTo, string state, string conclusion, string diagnose, string specimensCode, ref int total);
        CaseStudyUpdateItem GetItemByID(string caseStudyID);
        /// <summary>
        /// onlySuccess is passed to the implementation as a flag on the full lookup.
        /// </summary>
        CaseStudyInfoItem GetFullByID(string caseStudyID, bool onlySuccess);
        List<StudyByFilterItem> GetItemByPatientID(string patientID);
        CaseStudy GetLastByPatientId(string patientID);
        List<CaseStudy> GetByLabel(CaseStudyLabelRequest request,string userId,ref int total);
        CaseStudy GetByOBRCode(string obrCode);
        bool CheckExistByOBRCode(string obrCode);
        bool CheckExistByVisitCode(string visitCode);
        CaseStudy GetByCode(string visitCode);
        bool MigratePatientToStudy(int type);
        bool UpdatePatientInfo(Patient patient);
        bool MigrateSlideCount();
        bool MigrateBodyPart();

        /// <summary>
        /// This is the only asynchronous member, so callers must await it.
        /// </summary>
        Task<bool> MigrateDuplicateCS();

        bool MigratePrintTemplate();
        /// <summary>
        /// Takes the same request type as GetListByFilter but returns only report ids.
        /// </summary>
        List<string> GetReportIds(GetCaseStudysRequest request);
        int CountByBranchId(string branchId);
        int CountByPatientName(string patientName);
        List<CaseStudy> GetCasestudies(GetCaseStudysRequest request, ref int total);
        CaseStudy GetByCassetteId(string cassetteId);
        /// <summary>
        /// Returns a write model rather than writing, so many can be collected into one bulk write.
        /// </summary>
        WriteModel<CaseStudy> ConvertCaseStudyToUpdateCommand(CaseStudy caseStudy);
        /// <summary>
        /// Produces the list of write models for a list of studies, ready for a single bulk call.
        /// </summary>
        List<WriteModel<CaseStudy>> ConvertListCaseStudyToUpdateCommand(List<CaseStudy> listStudy);
        CaseStudy Clone(CaseStudy caseStudy);
        /// <summary>
        /// Takes the study, the cassettes and the technique, and returns a CaseStudy.
        /// </summary>
        CaseStudy AddTrackCassette(CaseStudy study, Cassette[] listCassette, Constants.PathologyTechnique pathologyTechnique);
        /// <summary>
        /// Removes the last code of the case's cassette codes.
        /// </summary>
        bool RemoveLastCassetteCode(string caseStudyId);
    }
}
