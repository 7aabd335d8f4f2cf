/*
 * Saves a visit in one POST call: a patient, a case study and a report. It first checks that every
 * referenced record exists: the branch, the source hospital, the ordering doctor, the technicians
 * and the read doctor. Nothing is written until all those checks pass. It then writes each part
 * whose IsDirty flag is set, in a fixed order. The patient goes first, then the case study, which
 * copies the patient's id, then the report, which points at the case study's id. Every outcome,
 * error or not, is returned as HTTP 200 wrapped in a Result.
 */
#region

using System;
using System.Threading.Tasks;
using DPSApi.Helper;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Models;
using Models.Request;
using Repository.IRepository;
using Utilities;
using Utilities.Extension;

#endregion

namespace DPSApi.Controllers
{
    /// <summary>
    /// The [controller] token makes the route api/Visit, so the endpoint is api/Visit/Save.
    /// Authorize receives one comma-separated string naming three roles.
    /// </summary>
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
    public class VisitController : ControllerBase
    {
        /// <summary>
        /// A static logger shared by all controller instances. It is used only for Fatal entries in
        /// Save's catch blocks.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(VisitController));
        /// <summary>
        /// Save resolves referenced records by id through these repositories. The case study,
        /// patient and report repositories are also used to add and update.
        /// </summary>
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly IPatientRepository _patientRepository;

        private readonly IReportRepository _reportRepository;

        /// <summary>
        /// Supplies the signed-in user's id, which is recorded as the approving doctor when a
        /// report is approved.
        /// </summary>
        private readonly IUserService _userService;
        private readonly IUsersRepository _usersRepository;

        private readonly ITechnicianRepository _technicianRepository;

        private readonly IOrderDoctorRepository _orderDoctorRepository;
        private readonly ISourceHospitalRepository _sourceHospitalRepository;
        private readonly IBodyPartRepository _bodyPartRepository;
        private readonly IBranchRepository _branchRepository;

        /// <summary>
        /// Records an audit entry after each case study or report insert or update.
        /// </summary>
        private readonly ILogService _logService;

        /// <summary>
        /// Stores the injected dependencies as they are, with no checks.
        /// </summary>
        public VisitController(ICaseStudyRepository caseStudyRepository, IPatientRepository patientRepository,
            IReportRepository reportRepository, IUserService userService, IUsersRepository usersRepository,
            ITechnicianRepository technicianRepository, IOrderDoctorRepository orderDoctorRepository,
            ISourceHospitalRepository sourceHospitalRepository, IBodyPartRepository bodyPartRepository, IBranchRepository branchRepository, ILogService logService)
        {
            _caseStudyRepository = caseStudyRepository;
            _patientRepository = patientRepository;
            _reportRepository = reportRepository;
            _userService = userService;
            _usersRepository = usersRepository;
            _technicianRepository = technicianRepository;
            _orderDoctorRepository = orderDoctorRepository;
            _sourceHospitalRepository = sourceHospitalRepository;
            _bodyPartRepository = bodyPartRepository;
            _branchRepository = branchRepository;
            _logService = logService;
        }

        [HttpPost("Save")]
        public async Task<ActionResult> Save([FromBody] VisitRequest request)
        {
            // Validation failures still return HTTP 200, with the ModelState errors inside the
            // Result. Callers must read the body, not the status code.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var patient = new Patient();
                var casestudy = new CaseStudy();
                var report = new Report();
                SourceHospital sourceHospital = null;
                BodyPart bodyPart = null;
                OrderDoctor modalityDoctor = null;
                Technician technician = null;
                Technician mixSpecimensUser = null;
                Technician makeTemplatesUser = null;
                Technician specimenReceiver = null;

                // The branch is mandatory. Unlike the other references, it is looked up even when
                // its id is empty, and a miss stops the save with its own message.
                var branch = _branchRepository.GetById(request.CaseStudy.BranchId);
                if(branch == null)
                {
                    return Ok(new Result("Không tồn tại chi nhánh"));
                }

                // Optional references are resolved only when an id is supplied. An id that matches
                // nothing aborts with NOT_FOUND, and this happens before any write.
                if (!request.CaseStudy.SourceHospitalId.IsNullOrEmpty())
                {
                    sourceHospital = _sourceHospitalRepository.GetById(request.CaseStudy.SourceHospitalId);
                    if (sourceHospital == null)
                    {
                        return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                    }
                }

                if (!request.CaseStudy.ModalityDoctorId.IsNullOrEmpty())
                {
                    modalityDoctor = _orderDoctorRepository.GetById(request.CaseStudy.ModalityDoctorId);
                    if (modalityDoctor == null)
                    {
                        return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                    }
                }

                if (!request.CaseStudy.TechnicianId.IsNullOrEmpty())
                {
                    technician = _technicianRepository.GetById(request.CaseStudy.TechnicianId);
                    if (technician == null)
                    {
                        return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                    }
                }

                // These three staff roles are looked up in the same technician repository as
                // TechnicianId, so they may name the same technician record.
                if (!string.IsNullOrEmpty(request.CaseStudy.MixSpecimensUserId))
                {
                    mixSpecimensUser = _technicianRepository.GetById(request.CaseStudy.MixSpecimensUserId);
                    if (mixSpecimensUser == null)
                    {
                        return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                    }
                }

                if (!string.IsNullOrEmpty(request.CaseStudy.MakeTemplatesUserId))
                {
                    makeTemplatesUser = _technicianRepository.GetById(request.CaseStudy.MakeTemplatesUserId);
                    if (makeTemplatesUser == null)
                    {
                        return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                    }
                }
                if (!string.IsNullOrEmpty(request.CaseStudy.SpecimenReceiverId))
                {
                    specimenReceiver = _technicianRepository.GetById(request.CaseStudy.SpecimenReceiverId);
                    if (specimenReceiver == null)
                    {
                        return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                    }
                }

                // Existing records are loaded when their id is given. Otherwise the fresh
                // instances created above stay in place and are inserted later.
                if (!request.CaseStudy.Id.IsNullOrEmpty())
                {
                    casestudy = _caseStudyRepository.GetById(request.CaseStudy.Id);
                }

                if (!request.Patient.Id.IsNullOrEmpty())
                {
                    patient = _patientRepository.GetById(request.Patient.Id);
                }

                if (!request.Report.Id.IsNullOrEmpty())
                {
                    report = _reportRepository.GetById(request.Report.Id);
                }

                // A supplied id that matched no record leaves null here and fails the whole
                // request. When all three ids are empty, this check cannot trip.
                if (casestudy == null || patient == null || report == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                // The read doctor is only checked against users. The report later stores the
                // request's id, not the loaded user.
                if (!request.Report.ReadDoctor.IsNullOrEmpty())
                {
                    var doctor = _usersRepository.GetById(request.Report.ReadDoctor);
                    if (doctor == null)
                    {
                        return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                    }
                }

                // Request values are copied onto the patient before the duplicate check, so the
                // check compares the incoming data.
                patient.SetValue(request.Patient);
                // The duplicate check runs only for a new, changed patient. If it finds matches,
                // nothing is saved and the response carries success false with the matching
                // patients.
                if (request.Patient.IsDirty == true && request.Patient.Id.IsNullOrEmpty())
                {
                    var listPatientExist = _patientRepository.CheckExistPaient(patient, true, true, true);
                    if (listPatientExist.Count > 0)
                    {
                        return Ok(new Result(false, listPatientExist));
                    }
                }

                // The patient is written first because the case study copies its Id, code and
                // names. A patient that is not dirty is used as loaded, or as the empty new
                // instance.
                if (request.Patient.IsDirty == true)
                {
                    if (request.Patient.Id.IsNullOrEmpty())
                    {
                        patient.Id = patient.GenerateId();
                        patient = _patientRepository.Add(patient);
                    }
                    else
                    {
                        patient = _patientRepository.Update(patient.Id, patient);
                    }
                }

                if (request.CaseStudy.IsDirty == true)
                {
                    // The case study's conclusion is taken from the report part of the request. It
                    // is also stored in the form that ConvertToUnSign returns.
                    var conclusionUnsigned = Utilities.Utilities.ConvertToUnSign(request.Report.Consultation);
                    casestudy.Id = request.CaseStudy.Id ?? casestudy.GenerateId();

                    casestudy.PatientId = patient.Id;
                    casestudy.BodyPart = request.CaseStudy.BodyPart;
                    casestudy.BodyPartId = request.CaseStudy.BodyPartId;
                    casestudy.BodyPartUserTyping = request.CaseStudy.BodyPartUserTyping;
                    casestudy.ClinicalDiagnosis = request.CaseStudy.ClinicalDiagnosis;
                    casestudy.Description = request.CaseStudy.Description;
                    casestudy.RequestType = request.CaseStudy.RequestType;
                    // Names and ids come from the resolved records, not from the request. When no
                    // id was sent, both become null, which clears any earlier value on update.
                    casestudy.SourceHospital = sourceHospital?.Name;
                    casestudy.SourceHospitalId = sourceHospital?.Id;

                    // The client's CreateTime wins when present; otherwise the server time is
                    // used. So an update sent without CreateTime resets CreatedTime to now.
                    var createdTime = DateTime.Now;
                    if (request.CaseStudy.CreateTime != null)
                        createdTime = request.CaseStudy.CreateTime.Value;
                    casestudy.CreatedTime = createdTime;
                    casestudy.ModifiedDate = DateTime.Now;
                    casestudy.ModalityTime = request.CaseStudy.ModalityTime;
                    casestudy.ModalityCode = request.CaseStudy.ModalityCode;
                    casestudy.ModalityName = request.CaseStudy.ModalityName;
                    casestudy.ModalityDoctor = modalityDoctor?.Name;
                    casestudy.ModalityDoctorId = modalityDoctor?.Id;
                    casestudy.SpecimensCode = request.CaseStudy.SpecimensCode;
                    casestudy.SpecimensDate = request.CaseStudy.SpecimensDate;
                    casestudy.VisitCode = request.CaseStudy.VisitCode;
                    casestudy.PredictType = request.CaseStudy.PredictType;
                    casestudy.SpecimenReceiverName = specimenReceiver?.Name;
                    casestudy.SpecimenReceiverId = specimenReceiver?.Id;
                    casestudy.NumberOfBlocks = request.CaseStudy.NumberOfBlocks;
                    casestudy.NumberOfSpecimensReceived = request.CaseStudy.NumberOfSpecimensReceived;
                    casestudy.Notes = request.CaseStudy.Notes;
                    casestudy.Conclusion = request.Report.Consultation; //kết luận
                    casestudy.ConclusionUnsigned = conclusionUnsigned; //kết luận
                    casestudy.State = request.Report.State;
                    // Every saved case study is marked not deleted and tagged with the DPS_VT
                    // source constant.
                    casestudy.IsDeleted = false;
                    casestudy.CSType = Constants.From.DPS_VT;
                    casestudy.PatientCode = patient.PatientCode;
                    casestudy.PatientName = patient.PatientsName;
                    casestudy.PatientUnsignedName = patient.PatientsUnsignedName;
                    casestudy.ReceiveDate = request.CaseStudy.ReceiveDate;
                    casestudy.Quantity = request.CaseStudy.Quantity;
                    casestudy.NumberOfSlideManual = request.CaseStudy.NumberOfSlideManual;
                    casestudy.Technician = technician?.Name;
                    casestudy.TechnicianId = technician?.Id;
                    casestudy.BranchId = branch.Id;
                    casestudy.BranchName = branch.Name;


                    casestudy.MixSpecimensTime = request.CaseStudy.MixSpecimensTime;
                    casestudy.MixSpecimensUserId = mixSpecimensUser?.Id;
                    casestudy.MixSpecimensUserName = mixSpecimensUser?.Name;
                    casestudy.MakeTemplatesTime = request.CaseStudy.MakeTemplatesTime;
                    casestudy.MakeTemplatesUserId = makeTemplatesUser?.Id;
                    casestudy.MakeTemplatesUserName = makeTemplatesUser?.Name;


                    // The request's id decides between insert and update, because casestudy.Id has
                    // already been filled in either way. Each write is followed by a log entry
                    // built from the returned case study.
                    if (request.CaseStudy.Id.IsNullOrEmpty())
                    {
                        casestudy = _caseStudyRepository.Add(casestudy);
                        _logService.Save(casestudy, patient, Constants.LogType.AddVisit, "Thêm ca thăm khám", "", "", Constants.OBJECT_ID_EMPTY);
                    }
                    else
                    {
                        casestudy = _caseStudyRepository.Update(casestudy.Id, casestudy);
                        _logService.Save(casestudy, patient, Constants.LogType.UpdateVisit, "Cập nhật ca thăm khám", "", "", Constants.OBJECT_ID_EMPTY);
                    }
                }

                // The report is written last because it links to casestudy.Id, which exists only
                // after the case study step.
                if (request.Report.IsDirty == true)
                {
                    report.CaseStudyId = casestudy.Id;
                    // An empty read doctor is stored as OBJECT_ID_EMPTY rather than null.
                    report.ReadDoctor = request.Report.ReadDoctor.IsNullOrEmpty() ? Constants.OBJECT_ID_EMPTY : request.Report.ReadDoctor;
                    report.MicrobodyDescribe = request.Report.MicrobodyDescribe;

                    report.Diagnose = request.Report.Diagnose;

                    report.Discuss = request.Report.Discuss;

                    report.Recommendation = request.Report.Recommendation;

                    report.Consultation = request.Report.Consultation;
                    report.State = request.Report.State;
                    // The Approved state stamps the current time and the signed-in user's id. Any
                    // other state clears both, so moving a report out of Approved removes the
                    // earlier approval.
                    if (request.Report.State == (int)Constants.ReportState.Approved)
                    {
                        report.ApproveTime = DateTime.Now;
                        report.ApproveDoctor = _userService.GetUserIdOnline();
                    }
                    else
                    {
                        report.ApproveDoctor = Constants.OBJECT_ID_EMPTY;
                        report.ApproveTime = null;
                    }

                    if (request.Report.Id.IsNullOrEmpty())
                    {
                        report = _reportRepository.Add(report);
                        _logService.Save(casestudy, patient, Constants.LogType.AddReport, "Thêm báo cáo", "", "", Constants.OBJECT_ID_EMPTY);

                    }
                    else
                    {
                        report = _reportRepository.Update(report.Id, report);
                        _logService.Save(casestudy, patient, Constants.LogType.AddReport, "Thêm báo cáo", "", "", Constants.OBJECT_ID_EMPTY);

                    }
                }
                // Returns the three objects as they stand after the writes. Parts that were not
                // dirty come back as loaded, or as empty new instances.
                return Ok(new Result(true, new {casestudy, report, patient}));
            }
            catch (MDataException e)
            {
                log.Fatal(e);
                return Ok(new Result(e.Message));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
    }
}
