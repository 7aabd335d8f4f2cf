using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Models;
using Models.ItemView;
using Models.Request;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using Utilities;

namespace Repository.Repository
{
    /// <summary>
    /// Case studies: lookups, list and export queries, the one-off migrations and the bulk update
    /// commands.
    /// </summary>
    public class CaseStudyRepository : GenericRepository<CaseStudy>, ICaseStudyRepository
    {
        private readonly IDatabaseContext _context;
        public CaseStudyRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Stores an empty case study and returns its new id.
        /// </summary>
        public string CreateTemporaryCaseStudy()
        {
            return Add(new CaseStudy()).Id;
        }

        public List<StudyByFilterItem> GetListByFilter(GetCaseStudysRequest request, ref int total, string userId = null)
        {
            var query = GetCaseStudyQuery(request);
            // With a user and isOwnerOrWait, only cases held by that user or by nobody are listed.
            if (!string.IsNullOrEmpty(userId) && request.isOwnerOrWait)
            {
                query = query.Where(t => t.CurrentUserId == userId || t.CurrentUserId == null);
            }
            var studies = GetPage(query, request, ref total);
            var patients = GetPatients(studies);
            return studies.Select(t => new StudyByFilterItem { CaseStudy = t, Patient = patients.FirstOrDefault(p => p.Id == t.PatientId) }).ToList();
        }

        public List<StudyByExportItem> GetListToExport(string patientName, string patientCode, string requestType, string dateScanedFrom, string dateScanedTo, string dateApproveFrom, string dateApproveTo, string state, string conclusion, string diagnose, string specimensCode, ref int total)
        {
            var studies = GetExportQuery(patientName, patientCode, requestType, dateScanedFrom, dateScanedTo, dateApproveFrom, dateApproveTo, state, conclusion, diagnose, specimensCode).ToList();
            total = studies.Count;
            var patients = GetPatients(studies);
            return studies.Select(t => new StudyByExportItem { CaseStudy = t, Patient = patients.FirstOrDefault(p => p.Id == t.PatientId) }).ToList();
        }

        public List<CasestudyExportItem> GetListToExportDynamic(string patientName, string patientCode, string requestType, string dateScanedFrom, string dateScanedTo, string dateApproveFrom, string dateApproveTo, string state, string conclusion, string diagnose, string specimensCode, ref int total)
        {
            var studies = GetExportQuery(patientName, patientCode, requestType, dateScanedFrom, dateScanedTo, dateApproveFrom, dateApproveTo, state, conclusion, diagnose, specimensCode).ToList();
            total = studies.Count;
            var patients = GetPatients(studies);
            return studies.Select(t => new CasestudyExportItem { CaseStudy = t, Patient = patients.FirstOrDefault(p => p.Id == t.PatientId) }).ToList();
        }

        public CaseStudyUpdateItem GetItemByID(string caseStudyID)
        {
            var study = GetById(caseStudyID);
            if (study == null)
            {
                return null;
            }
            return new CaseStudyUpdateItem { CaseStudy = study, Patient = _context.Patients.AsQueryable().FirstOrDefault(p => p.Id == study.PatientId) };
        }

        /// <summary>
        /// The case study with its patient's details; onlySuccess leaves deleted case studies out.
        /// </summary>
        public CaseStudyInfoItem GetFullByID(string caseStudyID, bool onlySuccess)
        {
            var study = onlySuccess ? GetById(caseStudyID) : GetDeletableById(caseStudyID);
            if (study == null)
            {
                return null;
            }
            var patient = _context.Patients.AsQueryable().FirstOrDefault(p => p.Id == study.PatientId);
            return new CaseStudyInfoItem
            {
                PatientId = study.PatientId,
                PatientsName = patient?.PatientsName ?? study.PatientName,
                PatientCode = patient?.PatientCode ?? study.PatientCode,
                CMND = patient?.CMND
            };
        }

        public List<StudyByFilterItem> GetItemByPatientID(string patientID)
        {
            var studies = GetQueryable().Where(t => t.PatientId == patientID).OrderByDescending(t => t.CreatedDate).ToList();
            var patient = _context.Patients.AsQueryable().FirstOrDefault(p => p.Id == patientID);
            return studies.Select(t => new StudyByFilterItem { CaseStudy = t, Patient = patient }).ToList();
        }

        public CaseStudy GetLastByPatientId(string patientID)
        {
            return GetQueryable().Where(t => t.PatientId == patientID).OrderByDescending(t => t.CreatedDate).FirstOrDefault();
        }

        /// <summary>
        /// Case studies in the requested label status that the user has labelled; total is the
        /// count before paging.
        /// </summary>
        public List<CaseStudy> GetByLabel(CaseStudyLabelRequest request, string userId, ref int total)
        {
            var query = GetQueryable().Where(t => t.LabelStatus == request.LabelStatus);
            if (!string.IsNullOrEmpty(userId))
            {
                query = query.Where(t => t.LabeledUsers.Contains(userId));
            }
            total = query.Count();
            return query.OrderByDescending(t => t.CreatedDate).Skip(request.Skip).Take(request.Take).ToList();
        }

        public CaseStudy GetByOBRCode(string obrCode)
        {
            return GetQueryable().FirstOrDefault(t => t.OBRCode == obrCode);
        }

        public bool CheckExistByOBRCode(string obrCode)
        {
            return GetQueryable().Any(t => t.OBRCode == obrCode);
        }

        public bool CheckExistByVisitCode(string visitCode)
        {
            return GetQueryable().Any(t => t.VisitCode == visitCode);
        }

        public CaseStudy GetByCode(string visitCode)
        {
            return GetQueryable().FirstOrDefault(t => t.VisitCode == visitCode);
        }

        /// <summary>
        /// Copies each patient's name and code onto its case studies; type 1 does only the case
        /// studies that have no patient name yet, any other type does all.
        /// </summary>
        public bool MigratePatientToStudy(int type)
        {
            var studies = GetQueryable().Where(t => t.PatientId != null);
            if (type == 1)
            {
                studies = studies.Where(t => t.PatientName == null);
            }
            var patientIds = studies.Select(t => t.PatientId).Distinct().ToList();
            foreach (var patient in _context.Patients.AsQueryable().Where(p => patientIds.Contains(p.Id)).ToList())
            {
                UpdatePatientInfo(patient);
            }
            return true;
        }

        /// <summary>
        /// Writes the patient's current name and code onto every case study of that patient.
        /// </summary>
        public bool UpdatePatientInfo(Patient patient)
        {
            var filter = Builders<CaseStudy>.Filter.And(Builders<CaseStudy>.Filter.Eq(t => t.PatientId, patient.Id), FilterDelete());
            var update = Builders<CaseStudy>.Update.Set(t => t.PatientName, patient.PatientsName)
                                                   .Set(t => t.PatientUnsignedName, patient.PatientsUnsignedName)
                                                   .Set(t => t.PatientCode, patient.PatientCode);
            return DbSet.UpdateMany(filter, update).IsAcknowledged;
        }

        /// <summary>
        /// Sets SlideCount of every case study to the number of its slides.
        /// </summary>
        public bool MigrateSlideCount()
        {
            var counts = _context.Slides.AsQueryable().Where(s => !s.IsDeleted && s.CaseStudyId != null)
                                 .GroupBy(s => s.CaseStudyId).Select(g => new { Id = g.Key, Count = g.Count() }).ToList();
            var commands = counts.Select(c => (WriteModel<CaseStudy>)new UpdateOneModel<CaseStudy>(FilterId(c.Id), Builders<CaseStudy>.Update.Set(t => t.SlideCount, c.Count))).ToList();
            if (commands.Count > 0)
            {
                BulkWrite(commands);
            }
            return true;
        }

        /// <summary>
        /// Links case studies that only carry a body part name to the body part of that name.
        /// </summary>
        public bool MigrateBodyPart()
        {
            var bodyParts = Database.GetCollection<BodyPart>(typeof(BodyPart).Name).AsQueryable().Where(b => !b.IsDeleted).ToList();
            foreach (var bodyPart in bodyParts)
            {
                var filter = Builders<CaseStudy>.Filter.And(Builders<CaseStudy>.Filter.Eq(t => t.BodyPart, bodyPart.Name), Builders<CaseStudy>.Filter.Eq(t => t.BodyPartId, null), FilterDelete());
                DbSet.UpdateMany(filter, Builders<CaseStudy>.Update.Set(t => t.BodyPartId, bodyPart.Id));
            }
            return true;
        }

        /// <summary>
        /// Keeps the oldest case study of each OBR code and soft-deletes the later copies.
        /// </summary>
        public async Task<bool> MigrateDuplicateCS()
        {
            var studies = await GetQueryable().Where(t => t.OBRCode != null && t.OBRCode != "").ToListAsync();
            var duplicateIds = studies.GroupBy(t => t.OBRCode).Where(g => g.Count() > 1)
                                      .SelectMany(g => g.OrderBy(t => t.CreatedDate).Skip(1)).Select(t => t.Id).ToList();
            if (duplicateIds.Count > 0)
            {
                await DbSet.UpdateManyAsync(Builders<CaseStudy>.Filter.In(t => t.Id, duplicateIds), Builders<CaseStudy>.Update.Set(t => t.IsDeleted, true));
            }
            return true;
        }

        /// <summary>
        /// Gives case studies without a print template the template of highest priority.
        /// </summary>
        public bool MigratePrintTemplate()
        {
            var template = _context.PrintTemplate.AsQueryable().Where(t => !t.IsDeleted).OrderByDescending(t => t.Priority).FirstOrDefault();
            if (template == null)
            {
                return false;
            }
            var filter = Builders<CaseStudy>.Filter.And(Builders<CaseStudy>.Filter.Eq(t => t.ReportPrinterId, null), FilterDelete());
            return DbSet.UpdateMany(filter, Builders<CaseStudy>.Update.Set(t => t.ReportPrinterId, template.Id)).IsAcknowledged;
        }

        /// <summary>
        /// Ids of the reports of every case study the request matches.
        /// </summary>
        public List<string> GetReportIds(GetCaseStudysRequest request)
        {
            var studyIds = GetCaseStudyQuery(request).Select(t => t.Id).ToList();
            return _context.Reports.AsQueryable().Where(r => !r.IsDeleted && studyIds.Contains(r.CaseStudyId)).Select(r => r.Id).ToList();
        }

        public int CountByBranchId(string branchId)
        {
            return GetQueryable().Count(t => t.BranchId == branchId);
        }

        public int CountByPatientName(string patientName)
        {
            return GetQueryable().Count(t => t.PatientName == patientName);
        }

        public List<CaseStudy> GetCasestudies(GetCaseStudysRequest request, ref int total)
        {
            return GetPage(GetCaseStudyQuery(request), request, ref total);
        }

        public CaseStudy GetByCassetteId(string cassetteId)
        {
            return GetQueryable().FirstOrDefault(t => t.CassetteIds.Contains(cassetteId));
        }

        /// <summary>
        /// Builds a replace of the whole document for a bulk write; deleted case studies are not
        /// matched.
        /// </summary>
        public WriteModel<CaseStudy> ConvertCaseStudyToUpdateCommand(CaseStudy caseStudy)
        {
            return new ReplaceOneModel<CaseStudy>(FilterId(caseStudy.Id), caseStudy);
        }

        public List<WriteModel<CaseStudy>> ConvertListCaseStudyToUpdateCommand(List<CaseStudy> listStudy)
        {
            return listStudy.Select(ConvertCaseStudyToUpdateCommand).ToList();
        }

        /// <summary>
        /// A deep copy through BSON, with the same id.
        /// </summary>
        public CaseStudy Clone(CaseStudy caseStudy)
        {
            return BsonSerializer.Deserialize<CaseStudy>(caseStudy.ToBsonDocument());
        }

        /// <summary>
        /// Adds the cassette ids to the list of the technique in TrackPathologyData, in memory; the
        /// caller saves the study.
        /// </summary>
        public CaseStudy AddTrackCassette(CaseStudy study, Cassette[] listCassette, Constants.PathologyTechnique pathologyTechnique)
        {
            if (study.TrackPathologyData == null)
            {
                study.TrackPathologyData = new TrackPathologyData();
            }
            List<string> cassetteIds = null;
            switch (pathologyTechnique)
            {
                case Constants.PathologyTechnique.HISTOLOGY:
                    cassetteIds = study.TrackPathologyData.CassetteIdsHistology;
                    break;
                case Constants.PathologyTechnique.CRYOSECTION_HISTOLOGY:
                    cassetteIds = study.TrackPathologyData.CassetteIdsCryosectionHistology;
                    break;
                case Constants.PathologyTechnique.FNA:
                    cassetteIds = study.TrackPathologyData.CassetteIdsCytology;
                    break;
                case Constants.PathologyTechnique.IHC_FOR_HER2:
                    cassetteIds = study.TrackPathologyData.CassetteIdsHIC;
                    break;
                case Constants.PathologyTechnique.HIC_HE:
                    cassetteIds = study.TrackPathologyData.CassetteIdsHIC_HE;
                    break;
            }
            if (cassetteIds != null)
            {
                cassetteIds.AddRange(listCassette.Select(c => c.Id).Where(id => !cassetteIds.Contains(id)).ToList());
            }
            return study;
        }

        /// <summary>
        /// Pops the last code from the case's GrossingData.CassetteCodes.
        /// </summary>
        public bool RemoveLastCassetteCode(string caseStudyId)
        {
            var result = DbSet.UpdateOne(FilterId(caseStudyId), Builders<CaseStudy>.Update.PopLast(t => t.GrossingData.CassetteCodes));
            return result.IsAcknowledged;
        }

        /// <summary>
        /// Each filter applies only when its request field is set; dates are parsed from strings and
        /// an unparsable date is ignored.
        /// </summary>
        private IMongoQueryable<CaseStudy> GetCaseStudyQuery(GetCaseStudysRequest request)
        {
            var query = GetQueryable();
            if (!string.IsNullOrEmpty(request.id))
            {
                query = query.Where(t => t.Id == request.id);
            }
            if (!string.IsNullOrEmpty(request.patientId))
            {
                query = query.Where(t => t.PatientId == request.patientId);
            }
            if (!string.IsNullOrEmpty(request.patientName))
            {
                var name = Utilities.Utilities.ConvertToUnSign(request.patientName).ToUpper();
                query = query.Where(t => t.PatientUnsignedName.Contains(name));
            }
            if (!string.IsNullOrEmpty(request.patientCode))
            {
                query = query.Where(t => t.PatientCode.Contains(request.patientCode));
            }
            if (!string.IsNullOrEmpty(request.requestType))
            {
                query = query.Where(t => t.RequestType == request.requestType);
            }
            if (!string.IsNullOrEmpty(request.specimensCode))
            {
                query = query.Where(t => t.SpecimensCode.Contains(request.specimensCode));
            }
            if (!string.IsNullOrEmpty(request.obrCode))
            {
                query = query.Where(t => t.OBRCode == request.obrCode);
            }
            if (!string.IsNullOrEmpty(request.conclusion))
            {
                query = query.Where(t => t.Conclusion.Contains(request.conclusion));
            }
            if (!string.IsNullOrEmpty(request.diagnose))
            {
                query = query.Where(t => t.Diagnostic.Contains(request.diagnose));
            }
            if (!string.IsNullOrEmpty(request.BranchId))
            {
                query = query.Where(t => t.BranchId == request.BranchId);
            }
            if (int.TryParse(request.status, out int state))
            {
                query = query.Where(t => t.State == state);
            }
            if (request.CsStatus != null && request.CsStatus.Count > 0)
            {
                query = query.Where(t => request.CsStatus.Contains(t.CsStatus));
            }
            if (request.isPrint > 0)
            {
                query = query.Where(t => t.IsPrint == (request.isPrint == 1));
            }
            if (request.hasSlide > 0)
            {
                query = request.hasSlide == 1 ? query.Where(t => t.SlideCount > 0) : query.Where(t => t.SlideCount == 0);
            }
            if (request.hasConclusion > 0)
            {
                query = request.hasConclusion == 1 ? query.Where(t => t.Conclusion != null && t.Conclusion != "") : query.Where(t => t.Conclusion == null || t.Conclusion == "");
            }
            if (DateTime.TryParse(request.from, out DateTime from))
            {
                query = query.Where(t => t.CreatedDate >= from);
            }
            if (DateTime.TryParse(request.to, out DateTime to))
            {
                query = query.Where(t => t.CreatedDate <= to);
            }
            query = FilterApproveTime(query, request.approveFrom, request.approveTo);
            return query;
        }

        private IMongoQueryable<CaseStudy> GetExportQuery(string patientName, string patientCode, string requestType, string dateScanedFrom, string dateScanedTo, string dateApproveFrom, string dateApproveTo, string state, string conclusion, string diagnose, string specimensCode)
        {
            var request = new GetCaseStudysRequest
            {
                patientName = patientName,
                patientCode = patientCode,
                requestType = requestType,
                from = dateScanedFrom,
                to = dateScanedTo,
                approveFrom = dateApproveFrom,
                approveTo = dateApproveTo,
                status = state,
                conclusion = conclusion,
                diagnose = diagnose,
                specimensCode = specimensCode
            };
            return GetCaseStudyQuery(request).OrderByDescending(t => t.CreatedDate);
        }

        /// <summary>
        /// Keeps the case studies whose report was approved within the range.
        /// </summary>
        private IMongoQueryable<CaseStudy> FilterApproveTime(IMongoQueryable<CaseStudy> query, string approveFrom, string approveTo)
        {
            bool hasFrom = DateTime.TryParse(approveFrom, out DateTime from);
            bool hasTo = DateTime.TryParse(approveTo, out DateTime to);
            if (!hasFrom && !hasTo)
            {
                return query;
            }
            var reports = _context.Reports.AsQueryable().Where(r => !r.IsDeleted && r.ApproveTime != null);
            if (hasFrom)
            {
                reports = reports.Where(r => r.ApproveTime >= from);
            }
            if (hasTo)
            {
                reports = reports.Where(r => r.ApproveTime <= to);
            }
            var studyIds = reports.Select(r => r.CaseStudyId).ToList();
            return query.Where(t => studyIds.Contains(t.Id));
        }

        /// <summary>
        /// Sorted by creation time, newest first unless the first sort entry asks for "asc"; a
        /// pageSize of 0 gives everything on page 1.
        /// </summary>
        private List<CaseStudy> GetPage(IMongoQueryable<CaseStudy> query, GetCaseStudysRequest request, ref int total)
        {
            total = query.Count();
            bool asc = request.sort != null && request.sort.Length > 0 && request.sort[0].dir == "asc";
            var ordered = asc ? query.OrderBy(t => t.CreatedDate) : query.OrderByDescending(t => t.CreatedDate);
            return request.pageSize == 0 ? ordered.ToList() : ordered.Skip((Math.Max(request.page, 1) - 1) * request.pageSize).Take(request.pageSize).ToList();
        }

        private List<Patient> GetPatients(List<CaseStudy> studies)
        {
            var patientIds = studies.Where(t => t.PatientId != null).Select(t => t.PatientId).Distinct().ToList();
            return _context.Patients.AsQueryable().Where(p => patientIds.Contains(p.Id)).ToList();
        }
    }
}
