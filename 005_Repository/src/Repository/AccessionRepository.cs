/*
 * Builds the patient, case study and specimen records for one specimen-accession request and then
 * stores them. Each Map method either loads an existing record by the id in the request or creates
 * one with a new id, and reports which case applied through an out flag. ExcuteDB must be called
 * after all three Map methods with those flags: it links the three objects through their ids, then
 * adds or updates each one, and finally runs the specimen repository's timeline commands. The
 * status passed to the case-study and specimen mappers controls which workflow step is applied.
 */
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Models;
using Models.Request.Specimen;
using Repository.IRepository;
using Utilities;
using static Utilities.Constants;
using Utilities.Extension;
using static MongoDB.Driver.Builders<Models.AutoCompleteField>;

namespace Repository.Repository
{
	public class AccessionRepository : IAccessionRepository
	{
		private readonly IPatientRepository _patientRepository;
		private readonly ICaseStudyRepository _caseStudyRepository;
		private readonly ISpecimenRepository _specimenRepository;
		private readonly IDatabaseContext _context;
		private readonly ISystemConfigRepository _systemConfigRepository;

		public AccessionRepository(IDatabaseContext context, IPatientRepository patientRepository, ICaseStudyRepository caseStudyRepository, ISpecimenRepository specimenRepository, ISystemConfigRepository systemConfigRepository)
		{
			_context = context;
			_patientRepository = patientRepository;
			_caseStudyRepository = caseStudyRepository;
			_specimenRepository = specimenRepository;
			_systemConfigRepository = systemConfigRepository;
		}

        /// <summary>
        /// Request fields that are null or empty leave the loaded patient's values untouched, so a
        /// partial request does not erase stored data. A patient id that matches no record throws
        /// MDataException instead of falling back to a new patient. isAvailPatient tells ExcuteDB
        /// whether to call Update or Add.
        /// </summary>
        public Patient MapPatientFromRequest(AccessingSpecimenRequest request, out bool isAvailPatient)
        {
			var patient = new Patient();
			if (request.PatientId != null)
			{
				patient = _patientRepository.GetById(request.PatientId);
				if (patient == null)
				{
					throw new MDataException(ErrorConstants.CommonMessage.NOT_FOUND + " bệnh nhân");
				}
				isAvailPatient = true;
			}
			else
			{
				// A new patient gets its id here so that ExcuteDB can copy patient.Id onto the
				// case study and specimen before any of them is saved.
				patient.SetNewId();
				isAvailPatient = false;
			}
			if (!string.IsNullOrEmpty(request.PatientName))
			{
				patient.PatientsName = request.PatientName;
				patient.PatientsUnsignedName = Utilities.Utilities.ConvertToUnSign(request.PatientName);
			}
			if (!string.IsNullOrEmpty(request.PatientCode))
			{
				patient.PatientCode = request.PatientCode;
			}
			if (!string.IsNullOrEmpty(request.CMND))
			{
				patient.CMND = request.CMND;
			}
			if (!string.IsNullOrEmpty(request.Address))
			{
				patient.Address = request.Address;
			}
			if (!string.IsNullOrEmpty(request.PatientSex))
			{
				patient.PatientsSex = request.PatientSex;
			}
			if (!string.IsNullOrEmpty(request.PhoneNo))
			{
				patient.PhoneNo = request.PhoneNo;
			}
			if (!string.IsNullOrEmpty(request.BHYT))
			{
				patient.BHYT = request.BHYT;
			}
			if (request.YOB.HasValue)
			{
				patient.YOB = request.YOB.Value;
			}
			if (request.ExpireDateBHYT.HasValue)
			{
				patient.ExpireDateBHYT = request.ExpireDateBHYT;
			}
			// Every patient mapped here is marked as coming from DPS, whether it was loaded or
			// new.
			patient.PatientFrom = Utilities.Constants.From.DPS;
			return patient;
		}

		/// <summary>
		/// Unlike the patient mapper, this copies every listed request field even when the value is
		/// null. CsStatus is computed from the technique and the step for both new and loaded case
		/// studies.
		/// </summary>
		public CaseStudy MapCaseStudyFromRequest(AccessingSpecimenRequest request, CASESTUDY_STATUS statusOfStep, string userId, string userName, out bool isAvailCaseStudy)
		{
			var caseStudy = new CaseStudy();
			if (request.CaseStudyId != null)
			{
				caseStudy = _caseStudyRepository.GetById(request.CaseStudyId);
				if (caseStudy == null)
				{
					throw new MDataException(ErrorConstants.CommonMessage.NOT_FOUND + " chỉ định");
				}
				isAvailCaseStudy = true;
				// A loaded case study takes the request's OBRCode exactly as sent, with no suffix
				// added.
				caseStudy.OBRCode = request.OBRCode;
			}
			else
			{
				caseStudy.SetNewId();
				isAvailCaseStudy = false;
				caseStudy.CSType = Utilities.Constants.From.DPS;
				caseStudy.State = (int)CSSTATE.INITIAL;
				// Only the first system config record is read. For example, OBRCode "123" becomes
				// "123DPS" when there is no config or its suffix is null, and "123" plus the
				// configured suffix otherwise.
				var systemConfig = _systemConfigRepository.GetQueryable().FirstOrDefault();
				if (systemConfig == null || systemConfig.GeneralConfigAccessionObrcodeSubFixName == null)
				{
					caseStudy.OBRCode = request.OBRCode + "DPS";
				}
				else
				{
					caseStudy.OBRCode = request.OBRCode + systemConfig.GeneralConfigAccessionObrcodeSubFixName;
				}
			}

			caseStudy.ModalityDoctorId = request.ModalityDoctorId;
			caseStudy.ModalityDoctor = request.ModalityDoctor;
			caseStudy.OrderTypeId = request.OrderTypeId;
			caseStudy.PathologyTechnique = request.PathologyTechnique;
			caseStudy.VisitCode = request.VisitCode;
			caseStudy.OrderFacility = request.OrderFacility;
			caseStudy.ClinicalDiagnosis = request.ClinicalDiagnosis;
			caseStudy.SpecimenDescription = request.SpecimenDescription;
			caseStudy.ModalityTime = request.ModalityTime;
			caseStudy.SourceHospitalId = request.SourceHospitalId;
			caseStudy.SourceHospital = request.SourceHospital;
			caseStudy.SpecimenExpectedDate = request.SpecimenExpectedDate;

			caseStudy.CurrentUserId = userId;
			caseStudy.CurrentUserFullname = userName;

			caseStudy.CsStatus = (int)PathologyUtilities.GetObjectRegularNextStatus(caseStudy.PathologyTechnique, statusOfStep, PathologyObject.CaseStudy);
            // Trả bệnh phẩm
            if (statusOfStep == CASESTUDY_STATUS.ACCEPTED)
            {
                caseStudy.CurrentUserId = null;
                caseStudy.CurrentUserFullname = null;
            }

            // The request ids are added after any ids already on a loaded case study, and
            // duplicates are not removed here.
            caseStudy.BiomarkerIds.AddRange(request.BiomarkerIds);
			return caseStudy;
		}

		/// <summary>
		/// The specimen's Status is first set to the step passed in, and the two branches below may
		/// replace it. For any other step, the specimen keeps that status and the current user.
		/// </summary>
		public Specimen MapSpecimenFromRequest(AccessingSpecimenRequest request, CASESTUDY_STATUS statusOfStep, string userId, string userName, out bool isAvailSpecimen)
		{
			var specimen = new Specimen();
			if (request.SpecimenId != null)
			{
				specimen = _specimenRepository.GetById(request.SpecimenId);
				if (specimen == null)
				{
					throw new MDataException(ErrorConstants.CommonMessage.NOT_FOUND + " bệnh phẩm");
				}
				isAvailSpecimen = true;
			}
			else
			{
				specimen.SetNewId();
				isAvailSpecimen = false;
			}

			specimen.Code = request.SpecimensCode;
			specimen.BodyPartId = request.BodyPartId;
			specimen.BodyPart = request.BodyPart;
			specimen.SpecimenStatus = request.SpecimenStatus;
			specimen.SpecimensDate = request.SpecimensDate;
			specimen.DecalcificationType = request.DecalcificationType;
			specimen.SmearType = request.SmearType;
			specimen.IsAgarGel = request.IsAgarGel;
			specimen.AttachmentFile = request.AttachmentFile;
			specimen.PathologyTechnique = request.PathologyTechnique;

			specimen.CurrentUserId = userId;
			specimen.CurrentUserFullname = userName;
			specimen.Status = statusOfStep;

			
			// The processing node is logged while Status is still NONE. After that the specimen is
			// moved to ACCEPTED.
			if (statusOfStep == CASESTUDY_STATUS.NONE)
			{
				// Nhận bệnh phẩm
				_specimenRepository.LogProcessingNode(specimen);
				specimen.Status = CASESTUDY_STATUS.ACCEPTED;
			}
			else if(statusOfStep == CASESTUDY_STATUS.ACCEPTED)
            {
				// Trả bệnh phẩm
				_specimenRepository.LogDoneNode(specimen);
				specimen.Status = PathologyUtilities.GetObjectRegularNextStatus(specimen.PathologyTechnique, statusOfStep, PathologyObject.Specimen);
				_specimenRepository.LogWaitNode(specimen);
				specimen.CurrentUserId = null;
				specimen.CurrentUserFullname = null;
			}
			
			return specimen;
		}

		/// <summary>
		/// The isAvail flags must come from the matching Map methods: true means the record was
		/// loaded and is updated, false means it was created and is added.
		/// </summary>
		public void ExcuteDB(AccessingSpecimenRequest request, CaseStudy caseStudy, Specimen specimen, Patient patient, bool isAvailStudy, bool isAvailSpecimen, bool isAvailPatient)
		{

            // The case study keeps copies of patient and specimen fields, such as names and codes,
            // for its own queries. These copies reflect the objects as they are at this moment.
            caseStudy.BodyPart = specimen.BodyPart;
			caseStudy.BodyPartId = specimen.BodyPartId;
			caseStudy.PatientId = patient.Id;
			caseStudy.PatientName = patient.PatientsName;
			caseStudy.PatientUnsignedName = patient.PatientsUnsignedName;
			caseStudy.PatientCode = patient.PatientCode;
			caseStudy.PatientFrom = patient.PatientFrom;

			caseStudy.SpecimensCode = specimen.Code;

			specimen.PatientId = patient.Id;
			specimen.CaseStudyId = caseStudy.Id;

			caseStudy.SpecimenId = specimen.Id;

			#region Add/ Update

			// The three writes run one after another in a fixed order: case study, then patient,
			// then specimen.
			if (!isAvailStudy)
			{
				_caseStudyRepository.Add(caseStudy);
			}
			else
			{
				_caseStudyRepository.Update(caseStudy.Id, caseStudy);
			}

			if (!isAvailPatient)
			{
				_patientRepository.Add(patient);
			}
			else
			{
				_patientRepository.Update(patient.Id, patient);
			}

			if (!isAvailSpecimen)
			{
				_specimenRepository.Add(specimen);
			}
			else
			{
				_specimenRepository.Update(specimen.Id, specimen);
			}
			#endregion

			// This runs only after all three records have been written.
			_specimenRepository.ExcuteTimelineCmdDB();
		}
	}
}
