/*
 * Receives orders, patient updates and results from a hospital information system (HIS) and turns
 * them into stored patients, case studies and report updates through the injected repositories.
 * Two JSON endpoints create a patient and a case study directly from a request model. The HL7
 * endpoints take the message as base64 text, decode it with PreProcessMessage and AddNewLine,
 * parse it as HL7 v2.7 with a PipeParser, and answer with an HL7 acknowledgement that they build
 * field by field. ProcessOrder sends each ORDER group to AddOrUpdatePatientFromHL7Segment and
 * AddOrUpdateStudyFromHL7Segment, whose ResultCode picks the ACK error fields. All ProcessOrder
 * calls share one static lock, so only one order message is worked on at a time.
 */
using System;
using System.Collections.Generic;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Models;
using Models.Enum;
using MongoDB.Bson;
using Repository;
using Repository.IRepository;
using Utilities;
using ExcelDataReader;
using DPSApi.Helper;
using Models.Request;
using System.Xml.Schema;
using NHapi.Base.Model.Primitive;
using NHapi.Base.Parser;
using System.Linq;
using System.Text;
using NHapi.Base.Model;
using NHapi.Model.V27.Message;
using NHapi.Model.V27.Group;
using NHapi.Model.V27.Segment;
using NHapi.Model.V27.Datatype;

namespace DPSApi.Controllers
{
    /// <summary>
    /// Each instance gets its repositories and services from the constructor. Only the static
    /// logger _log and the static _processOrderLock are shared between requests. Every endpoint
    /// answers with HTTP 200, even on failure, so callers must read the Result object or the HL7
    /// acknowledgement code to find out whether the call worked.
    /// </summary>
    [ApiController]
    [Produces("application/json")]
    public class CaseStudyForHisController : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        /// <summary>
        /// Case studies are looked up here by id or by OBR code, then added or updated.
        /// UpdatePatient also uses it to copy changed patient data into stored case studies.
        /// </summary>
        private readonly ICaseStudyRepository _studyRepository;
        private readonly ILogService _logService;
        /// <summary>
        /// The JSON endpoints look patients up by code plus year of birth. The HL7 path looks them
        /// up by code alone, through GetByCode.
        /// </summary>
        private readonly IPatientRepository _patientRepository;

        private readonly IUserService _userService;
        /// <summary>
        /// Called right after each newly inserted case study, with the new case study id and a null
        /// first argument.
        /// </summary>
        private readonly IShareCaseStudyService _shareCaseStudyService;
        private readonly ISystemConfigRepository _systemConfigRepository;
        /// <summary>
        /// Only UpdateResult uses this: it loads reports by the OBR filler order number and writes
        /// the changed report back.
        /// </summary>
        private readonly IReportRepository _reportRepository;
        /// <summary>
        /// Turns the HIS staff codes in PRT segments into local user ids for the report's read and
        /// approve doctors.
        /// </summary>
        private readonly IUsersRepository _usersRepository;

        /// <summary>
        /// Holds the settings the endpoints read: default branch id and name, HISName for the ACK
        /// receiving facility, the default HIS doctor and technician, and the comma-separated
        /// OrderFacilityFields list.
        /// </summary>
        IOptions<AppSettings> _setting;

        public CaseStudyForHisController(
                ICaseStudyRepository studyRepository
            , IUserService userService
            , ILogService logService
            , IPatientRepository patientRepository
            , IShareCaseStudyService shareCaseStudyService
            , IOptions<AppSettings> setting
            , ISystemConfigRepository systemConfigRepository
            , IReportRepository reportRepository
            , IUsersRepository usersRepository)
        {
            _studyRepository = studyRepository;
            _logService = logService;
            _patientRepository = patientRepository;
            _userService = userService;
            _shareCaseStudyService = shareCaseStudyService;
            _setting = setting;
            _systemConfigRepository = systemConfigRepository;
            _reportRepository = reportRepository;
            _usersRepository = usersRepository;
        }

        #region API

        /// <summary>
        /// Creates a case study from JSON, using the caller's Id as the case study id. An invalid
        /// model still returns 200, carrying a Result built from ModelState rather than an error
        /// status.
        /// </summary>
        [HttpPost("/api/CaseStudyForHis/AddCS")]
        public ActionResult AddCS([FromBody]RequestAddCaseStudyForHis request)
        {

            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            // Becomes the actor text in the audit log entry: a fixed prefix followed by the
            // caller's SystemCode.
            string ip = "Hệ thống " + request.SystemCode;

            Patient patient = null;
            // A patient matches only when both code and year of birth match. The same code with a
            // different or missing YOB creates a second patient record.
            Patient match = _patientRepository.GetByCodeAndYob(request.PatientCode, request.PatientYOB);
            if (match == null)
            {
                patient = new Patient();
                patient.PatientCode = request.PatientCode;
                patient.PatientsName = request.PatientName;
                // A missing YOB is stored as 1900, but the lookup above was made with the null
                // value.
                patient.YOB = request.PatientYOB.HasValue ? request.PatientYOB.Value : 1900;
                patient.Address = request.PatientAddress;
                // PatientSex must have a value here, because .Value on an empty nullable throws. A
                // value of 1 becomes "1" and every other number becomes "0".
                patient.PatientsSex = request.PatientSex.Value == 1 ? "1" : "0";
                // A null or empty insurance number is stored as "", never as null.
                patient.BHYT = string.IsNullOrEmpty(request.BHYT) ? "" : request.BHYT;
                patient.ExpireDateBHYT = request.ExpireDateBHYT;
                patient.ValidDateBHYT = request.ValidDateBHYT;
                patient.Room = request.Room;
                patient.Faculty = request.Faculty;
                patient.SickBed = request.Bed;
                // Marks the patient as coming from the HIS, the same as every other path in this
                // controller.
                patient.PatientFrom = Constants.From.HIS;
                patient.PatientType = request.PatientType;
                // The record returned by Add replaces the local object, so patient.Id below is the
                // stored id.
                patient = _patientRepository.Add(patient);
            }
            else
            {
                patient = match;
            }

            // The duplicate check runs after the patient step. A request rejected here can
            // therefore still have added a new patient.
            CaseStudy exist = _studyRepository.GetById(request.Id);
            if (exist != null)
            {
                // A duplicate id gets a 200 with a failure Result whose message names the id.
                // Nothing else is written.
                return Ok(new Result("CaseStudy " + request.Id + " đã tồn tại!"));
            }

            CaseStudy newCaseStudy = new CaseStudy();
            newCaseStudy.Id = request.Id;
            newCaseStudy.PatientId = patient.Id;
            // Tabs and line breaks are stripped from the diagnosis text before it is stored.
            newCaseStudy.ClinicalDiagnosis = Utilities.Utilities.RemoveTabAndNewLine(request.ClinicalDiagnosis);
            newCaseStudy.SourceHospital = request.SourceHospital;
            newCaseStudy.CSType = Constants.From.HIS;
            newCaseStudy.ModalityCode = request.ModalityCode;
            newCaseStudy.ModalityName = request.ModalityName;
            newCaseStudy.ModalityTime = request.ModalityTime;
            // Both CreatedTime and SpecimensDate take the caller's CreateTime, while ModifiedDate
            // uses the server clock.
            newCaseStudy.CreatedTime = request.CreateTime;
            newCaseStudy.SpecimensDate = request.CreateTime;
            newCaseStudy.Description = "";
            newCaseStudy.RequestType = "0";
            newCaseStudy.ModifiedDate = DateTime.Now;
            newCaseStudy.Conclusion = "";
            newCaseStudy.ConclusionUnsigned = "";
            newCaseStudy.BodyPart = "";
            // New case studies start in the NEW state of CaseStudyStateV2.
            newCaseStudy.State = (int)CaseStudyStateV2.NEW;
            newCaseStudy.IsDeleted = false;
            // The patient's code and names are copied onto the case study, so they can be read
            // without loading the patient.
            newCaseStudy.PatientCode = patient.PatientCode;
            newCaseStudy.PatientName = patient.PatientsName;
            newCaseStudy.PatientUnsignedName = patient.PatientsUnsignedName;
            newCaseStudy.IsElients = false;
            newCaseStudy.SlideCount = 0;
            // The branch always comes from settings, never from the request.
            newCaseStudy.BranchId = _setting.Value.DefaultBranchId;
            newCaseStudy.BranchName = _setting.Value.DefaultBranchName;
            CaseStudy csHis = _studyRepository.Add(newCaseStudy);
            // Runs only after the insert, so the new case study id already exists in the store.
            _shareCaseStudyService.CheckAndGenLinkShare(null, newCaseStudy.Id);

            // Audit entry for the insert. The two OBJECT_ID_EMPTY arguments fill id slots that
            // have no value in this path.
            _logService.Save(newCaseStudy, ip, Constants.OBJECT_ID_EMPTY, patient, Constants.LogType.CaseStudy_Insert, "Thêm ca thăm khám", request.ModalityCode, Constants.OBJECT_ID_EMPTY);
            // The response carries the case study as returned by the repository's Add.
            return Ok(new Result(true, csHis));
        }

        /// <summary>
        /// Like AddCS, but the HIS Id is stored as OBRCode and the case study gets a newly
        /// generated id. There is no duplicate check, so repeated calls with the same Id each
        /// create another case study with that OBRCode.
        /// </summary>
        [HttpPost("/api/CaseStudyOBRForHis/AddCS")]
        public ActionResult AddCSOBR([FromBody]RequestAddCaseStudyOBRForHis request)
        {
            log4net.ILog log = log4net.LogManager.GetLogger(typeof(CaseStudyForHisController));
            // The whole request is logged as JSON before validation, so invalid requests show up
            // in the log too.
            log.Info("CaseStudyOBRForHis" + request.ToJson());

            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            Result result = new Result();
            ErrorObject mErrorObject = new ErrorObject();
            string ip = "Hệ thống " + request.SystemCode;

            Patient patient = null;
            Patient match = _patientRepository.GetByCodeAndYob(request.PatientCode, request.PatientYOB);
            if (match == null)
            {
                patient = new Patient();
                // An id is assigned before Add. AddCS leaves this to Add.
                patient.SetNewId();
                patient.PatientCode = request.PatientCode;
                patient.PatientsName = request.PatientName;
                patient.YOB = request.PatientYOB.HasValue ? request.PatientYOB.Value : 1900;
                patient.Address = request.PatientAddress;
                patient.PatientsSex = request.PatientSex.Value == 1 ? "1" : "0";
                patient.BHYT = string.IsNullOrEmpty(request.BHYT) ? "" : request.BHYT;
                patient.ExpireDateBHYT = request.ExpireDateBHYT;
                patient.ValidDateBHYT = request.ValidDateBHYT;
                patient.Room = request.Room;
                patient.Faculty = request.Faculty;
                patient.SickBed = request.Bed;
                patient.PatientFrom = Constants.From.HIS;
                patient.PatientType = request.PatientType;
                patient = _patientRepository.Add(patient);
                log.Info("CaseStudyOBRForHis added new patient");
            }
            else
            {
                patient = match;
                log.Info("CaseStudyOBRForHis existing patient, Id: " + patient.Id);
            }

            CaseStudy newCaseStudy = new CaseStudy();
            // A new id is generated on every call. The caller's Id goes into OBRCode instead.
            newCaseStudy.SetNewId();
            newCaseStudy.OBRCode = request.Id;
            newCaseStudy.PatientId = patient.Id;
            newCaseStudy.ClinicalDiagnosis = Utilities.Utilities.RemoveTabAndNewLine(request.ClinicalDiagnosis);
            newCaseStudy.SourceHospital = request.SourceHospital;
            newCaseStudy.CSType = Constants.From.HIS;
            newCaseStudy.ModalityCode = request.ModalityCode;
            newCaseStudy.ModalityName = request.ModalityName;
            newCaseStudy.ModalityTime = request.ModalityTime;
            newCaseStudy.CreatedTime = request.CreateTime;
            newCaseStudy.SpecimensDate = request.CreateTime;
            newCaseStudy.Description = "";
            newCaseStudy.RequestType = "0";
            newCaseStudy.ModifiedDate = DateTime.Now;
            newCaseStudy.Conclusion = "";
            newCaseStudy.ConclusionUnsigned = "";
            newCaseStudy.BodyPart = "";
            newCaseStudy.State = (int)CaseStudyStateV2.NEW;
            newCaseStudy.IsDeleted = false;
            newCaseStudy.PatientCode = patient.PatientCode;
            newCaseStudy.PatientName = patient.PatientsName;
            newCaseStudy.PatientUnsignedName = patient.PatientsUnsignedName;
            newCaseStudy.IsElients = false;
            newCaseStudy.SlideCount = 0;
            newCaseStudy.BranchId = _setting.Value.DefaultBranchId;
            newCaseStudy.BranchName = _setting.Value.DefaultBranchName;
            CaseStudy csHis = _studyRepository.Add(newCaseStudy);
            _shareCaseStudyService.CheckAndGenLinkShare(null, newCaseStudy.Id);

            _logService.Save(newCaseStudy, ip, Constants.OBJECT_ID_EMPTY, patient, Constants.LogType.CaseStudy_Insert, "Thêm ca thăm khám", request.ModalityCode, Constants.OBJECT_ID_EMPTY);
            // Written after the share link and the audit entry succeed. If either throws, this
            // line is never logged.
            log.Info("CaseStudyOBRForHis added new caseStudy");
            return Ok(new Result(true, csHis));
        }

        /// <summary>
        /// Handles an HL7 OMI^O23 order message and returns an ORI^O24 acknowledgement as plain
        /// pipe-encoded text. UpdatePatient and UpdateResult return base64 instead. Order control
        /// NW (new) and RF (refresh) go through the patient and case study upserts, CA cancels, and
        /// SS reports the status back.
        /// </summary>
        [HttpPost("/api/ProcessOrder")]
        public Microsoft.AspNetCore.Mvc.ContentResult ProcessOrder([FromBody]HL7MessageRequest hl7Request)
        {
            string message = hl7Request.message;
            ILog log = LogManager.GetLogger("ProcessOrder");
            log.Info("Be called. Message: " + message);

            // Response ACK
            var parser = new PipeParser();
            DateTime now = DateTime.Now;
            // The reply's own control id is a new ObjectId string. The incoming control id is
            // echoed separately in MSA.
            string messageControlId = ObjectId.GenerateNewId().ToString();
            ORI_O24 ack = new ORI_O24();
            // These are the standard HL7 encoding characters: component, repetition, escape and
            // subcomponent separators.
            ack.MSH.EncodingCharacters.Value = "^~\\&";
            ack.MSH.SendingApplication.NamespaceID.Value = "DPS";
            ack.MSH.SendingFacility.NamespaceID.Value = "CYRETRO";
            ack.MSH.ReceivingApplication.NamespaceID.Value = "HIS";
            // Names the receiving facility from the HISName setting. The other MSH values are
            // fixed.
            ack.MSH.ReceivingFacility.NamespaceID.Value = _setting.Value.HISName;
            ack.MSH.DateTimeOfMessage.SetLongDateWithFractionOfSecond(now);
            ack.MSH.MessageType.MessageCode.Value = "ORI";
            ack.MSH.MessageType.TriggerEvent.Value = "O24";
            ack.MSH.MessageType.MessageStructure.Value = "ORI_O24";
            ack.MSH.MessageControlID.Value = messageControlId;
            ack.MSH.ProcessingID.ProcessingID.Value = "P";
            ack.MSH.ProcessingID.ProcessingMode.Value = "Production";
            ack.MSH.VersionID.VersionID.Value = "2.7";
            ack.MSH.AcceptAcknowledgmentType.Value = "AL";
            ack.MSH.ApplicationAcknowledgmentType.Value = "AL";
            ack.MSH.CountryCode.Value = "VNM";

            // The character set is set only when the repetition object is not null.
            var charSet = ack.MSH.GetCharacterSet(0);
            if (charSet != null)
            {
                charSet.Value = "UNICODE UTF-8";
            }

            try
            {
                NHapi.Model.V27.Message.OMI_O23 omi = null;
                // GetOMI23 returns null if decoding or parsing fails, or if the message is not an
                // OMI_O23. The next line then throws a NullReferenceException, and the catch below
                // answers AE 207/100 with that exception's message.
                omi = GetOMI23(message);

                // Các thông tin của message thành công
                ack.MSA.MessageControlID.Value = omi.MSH.MessageControlID.Value;
                // The lock object is static, so ProcessOrder calls from all requests run one at a
                // time. The OBR-code lookup and the insert or update that follows it cannot
                // interleave between two order messages. Other endpoints do not take this lock.
                lock (_processOrderLock)
                {
                    // Orders are handled in message order. The first order that does not end as AA
                    // returns at once, so later orders are skipped, while earlier ones stay
                    // stored.
                    foreach (var orcSeg in omi.ORDERs)
                    {
                        string orderId = "";
                        string diagnosticServSectID = "";

                        NHapi.Model.V27.Segment.ORC _ORC = orcSeg.ORC;
                        string orderControl = _ORC.OrderControl.Value;

                        // The OBR placer order number is the key that links an order to a case
                        // study through OBRCode.
                        orderId = orcSeg.OBR.PlacerOrderNumber.EntityIdentifier.Value;
                        diagnosticServSectID = orcSeg.OBR.DiagnosticServSectID.Value;

                        // A blank placer number stops the whole message with AE, HL7 error 101 and
                        // application error 1.
                        if (string.IsNullOrWhiteSpace(orderId))
                        {
                            LogManager.GetLogger("ProcessOrder").Info("Parameter missing");
                            ack.MSA.AcknowledgmentCode.Value = "AE";
                            ack.GetERR().HL7ErrorCode.Text.Value = "101";
                            ack.GetERR().ApplicationErrorCode.Text.Value = "1";
                            ack.GetERR().DiagnosticInformation.Value = "Thiếu parameter: OBRCode";
                            string xmlErrorReturn = parser.Encode(ack);
                            log.Info(String.Format("OBRCode error! Return to HIS: \r\n{0}", xmlErrorReturn));
                            return Content(xmlErrorReturn);
                        }

                        ResultCode resultCode;

                        // New order
                        if (orderControl.Equals("NW") || orderControl.Equals("RF"))
                        {
                            OMI_O23_PATIENT oMI_O23_PATIENT = omi.PATIENT;
                            // Every order uses the message's single PATIENT group. The ORC order
                            // type, when present, takes precedence over the PV1 patient class when
                            // choosing the patient type.
                            var patient = AddOrUpdatePatientFromHL7Segment(oMI_O23_PATIENT.PID, oMI_O23_PATIENT.PATIENT_VISIT.PV1,
                                oMI_O23_PATIENT.GetINSURANCE().IN1, _ORC.OrderType.Identifier.Value, orderControl);
                            // A null patient means no patient has this code and the action was RF,
                            // which never creates one.
                            if (patient != null)
                            {
                                // The ResultCode from the case study upsert decides between AA and
                                // one of the AE error sets below.
                                var study = AddOrUpdateStudyFromHL7Segment(omi, orcSeg, orderControl, patient, out resultCode);
                                if (resultCode == ResultCode.Success)
                                {
                                    ack.MSA.AcknowledgmentCode.Value = "AA";
                                }
                                else if (resultCode == ResultCode.OBRCode_Invalid)
                                {
                                    ack.MSA.AcknowledgmentCode.Value = "AE";
                                    ack.GetERR().HL7ErrorCode.Text.Value = "101";
                                    ack.GetERR().ApplicationErrorCode.Text.Value = "1";
                                    ack.GetERR().DiagnosticInformation.Value = "Invalid parameter: OBRCode";
                                }
                                else if (resultCode == ResultCode.CaseStudy_AlreadyExist)
                                {
                                    ack.MSA.AcknowledgmentCode.Value = "AE";
                                    ack.GetERR().HL7ErrorCode.Text.Value = "100";
                                    ack.GetERR().ApplicationErrorCode.Text.Value = "10";
                                    // Sent when NW hits an existing case study with this OBR code
                                    // that is not cancelled.
                                    ack.GetERR().DiagnosticInformation.Value = "Chỉ định với mã đầu vào đã có trong cơ sở dữ liệu";
                                }
                                else if (resultCode == ResultCode.CaseStudy_NotExist)
                                {
                                    ack.MSA.AcknowledgmentCode.Value = "AE";
                                    ack.GetERR().HL7ErrorCode.Text.Value = "204";
                                    ack.GetERR().ApplicationErrorCode.Text.Value = "10";
                                    ack.GetERR().DiagnosticInformation.Value = "Không tồn tại chỉ định có mã: " + orderId;
                                }
                            }
                            else
                            {
                                // HL7 error 207 with application error 100 reports that the
                                // patient was not found.
                                ack.MSA.AcknowledgmentCode.Value = "AE";
                                ack.GetERR().HL7ErrorCode.Text.Value = "207";
                                ack.GetERR().ApplicationErrorCode.Text.Value = "100";
                                // Reading the identifier is wrapped in its own try so the ACK can
                                // report a missing PatientIdentifierList.
                                try
                                {
                                    string patientCode = omi.PATIENT.PID.GetPatientIdentifierList(0).IDNumber.Value;
                                    ack.GetERR().DiagnosticInformation.Value = "Không tìm thấy bệnh nhân có mã " + patientCode;
                                }
                                catch (Exception)
                                {
                                    ack.GetERR().DiagnosticInformation.Value = "Thiếu parameter: PatientIdentifierList";
                                }
                            }
                        }
                        // Cancel
                        else if (orderControl.Equals("CA"))
                        {
                            // Cancel does no patient work and passes a null patient. The upsert
                            // finds the case study by OBR code and checks its status.
                            var study = AddOrUpdateStudyFromHL7Segment(omi, orcSeg, orderControl, null, out resultCode);
                            if (resultCode == ResultCode.Success)
                            {
                                ack.MSA.AcknowledgmentCode.Value = "AA";
                            }
                            else if (resultCode == ResultCode.OBRCode_Invalid)
                            {
                                ack.MSA.AcknowledgmentCode.Value = "AE";
                                ack.GetERR().HL7ErrorCode.Text.Value = "101";
                                ack.GetERR().ApplicationErrorCode.Text.Value = "1";
                                ack.GetERR().DiagnosticInformation.Value = "Invalid parameter: OBRCode";
                            }
                            else if (resultCode == ResultCode.CaseStudy_NotExist)
                            {
                                ack.MSA.AcknowledgmentCode.Value = "AE";
                                ack.GetERR().HL7ErrorCode.Text.Value = "204";
                                ack.GetERR().ApplicationErrorCode.Text.Value = "10";
                                ack.GetERR().DiagnosticInformation.Value = "Không tồn tại chỉ định có mã: " + orderId;
                            }
                            else if (resultCode == ResultCode.CaseStudy_Status_Invalid)
                            {
                                ack.MSA.AcknowledgmentCode.Value = "AE";
                                ack.GetERR().HL7ErrorCode.Text.Value = "207";
                                ack.GetERR().ApplicationErrorCode.Text.Value = "11";
                                ack.GetERR().DiagnosticInformation.Value = "Chỉ định đã được thực hiện, không thể hủy";
                            }
                        }
                        // Order status
                        else if (orderControl == "SS")
                        {
                            // A status query changes nothing. On success it adds an ORDER to the
                            // RESPONSE group that echoes the order control and placer number.
                            var study = AddOrUpdateStudyFromHL7Segment(omi, orcSeg, orderControl, null, out resultCode);
                            if (resultCode == ResultCode.Success)
                            {
                                ack.MSA.AcknowledgmentCode.Value = "AA";
                                var res = ack.RESPONSE.AddORDER();
                                res.ORC.OrderControl.Value = orderControl;
                                res.OBR.PlacerOrderNumber.EntityIdentifier.Value = orderId;
                                // The status text is CASESTUDY_STATUS_STRING indexed by the stored
                                // CsStatus, so that array must cover every CsStatus value in use.
                                res.OBR.ResultStatus.Value = Constants.CASESTUDY_STATUS_STRING[study.CsStatus];
                            }
                            else if (resultCode == ResultCode.OBRCode_Invalid)
                            {
                                ack.MSA.AcknowledgmentCode.Value = "AE";
                                ack.GetERR().HL7ErrorCode.Text.Value = "101";
                                ack.GetERR().ApplicationErrorCode.Text.Value = "1";
                                ack.GetERR().DiagnosticInformation.Value = "Invalid parameter: OBRCode";
                            }
                            else if (resultCode == ResultCode.CaseStudy_NotExist)
                            {
                                ack.MSA.AcknowledgmentCode.Value = "AE";
                                ack.GetERR().HL7ErrorCode.Text.Value = "204";
                                ack.GetERR().ApplicationErrorCode.Text.Value = "10";
                                ack.GetERR().DiagnosticInformation.Value = "Không tồn tại chỉ định có mã: " + orderId;
                            }
                        }
                        // This check runs after every order. An order control other than NW, RF,
                        // CA or SS leaves the code as the previous order set it. On the first
                        // order that is empty, so the ACK is returned as an error with no code.
                        if (ack.MSA.AcknowledgmentCode.Value != "AA")
                        {
                            string xmlErrorReturn = parser.Encode(ack);
                            log.Info(String.Format("Error! Return to HIS: \r\n{0}", xmlErrorReturn));
                            return Content(xmlErrorReturn);
                        }
                    }
                }
                // Reached only when every order ended with AA. The final order's AA stays in MSA.
                string xmlReturn = parser.Encode(ack);
                log.Info(String.Format("Return to HIS: \r\n{0}", xmlReturn));
                return Content(xmlReturn);
            }
            catch (Exception ex)
            {
                // Any exception, including the one caused by a failed parse, is logged as fatal
                // and answered with AE 207/100 and the exception message.
                LogManager.GetLogger("").Fatal("Exception.", ex);

                ack.MSA.AcknowledgmentCode.Value = "AE"; //Error

                ack.GetERR().HL7ErrorCode.Text.Value = "207";
                ack.GetERR().ApplicationErrorCode.Text.Value = "100";
                ack.GetERR().DiagnosticInformation.Value = "Exception: " + ex.Message;
            }
            {
                // This plain block runs only after the catch, because every path through the try
                // returns first.
                string xmlReturn = parser.Encode(ack);
                log.Info(String.Format("Return to HIS: \r\n{0}", xmlReturn));
                return Content(xmlReturn);
            }
        }

        /// <summary>
        /// Handles an ADT patient update and returns the ACK as a base64 string rather than an HL7
        /// text body. The update only changes patients that already exist.
        /// </summary>
        [HttpPost("/api/UpdatePatient")]
        public string UpdatePatient([FromBody]HL7MessageRequest hl7Request)
        {
            string orderMSG = hl7Request.message;
            ILog log = LogManager.GetLogger("UpdatePatient");
            log.Info("Be called. Message: " + orderMSG);

            // Response ACK
            DateTime now = DateTime.Now;
            string messageControlId = ObjectId.GenerateNewId().ToString();
            ACK ack = new ACK();
            ack.MSH.EncodingCharacters.Value = "^~\\&";
            ack.MSH.SendingApplication.NamespaceID.Value = "DPS";
            ack.MSH.SendingFacility.NamespaceID.Value = "CYRETRO";
            ack.MSH.ReceivingApplication.NamespaceID.Value = "HIS";
            ack.MSH.ReceivingFacility.NamespaceID.Value = _setting.Value.HISName;
            ack.MSH.DateTimeOfMessage.SetLongDateWithFractionOfSecond(now);
            ack.MSH.MessageType.MessageCode.Value = "ACK";
            // The trigger field holds the text exactly as written here. The message code is ACK.
            ack.MSH.MessageType.TriggerEvent.Value = "ADT^A08";
            ack.MSH.MessageType.MessageStructure.Value = "ACK";
            ack.MSH.MessageControlID.Value = messageControlId;
            ack.MSH.ProcessingID.ProcessingID.Value = "P";
            ack.MSH.ProcessingID.ProcessingMode.Value = "Production";
            ack.MSH.VersionID.VersionID.Value = "2.7";
            ack.MSH.AcceptAcknowledgmentType.Value = "AL";
            ack.MSH.ApplicationAcknowledgmentType.Value = "AL";
            ack.MSH.CountryCode.Value = "VNM";

            var charSet = ack.MSH.GetCharacterSet(0);
            if (charSet != null)
            {
                charSet.Value = "UNICODE UTF-8";
            }
            var parser = new PipeParser();
            try
            {
                NHapi.Model.V27.Message.ADT_A01 adt = null;
                try
                {
                    NHapi.Base.Model.IMessage mesg = null;
                    // Base64 decoding and line-end fixing happen inside the inner try, so bad
                    // base64 also ends in the parse-error reply below.
                    orderMSG = AddNewLine(PreProcessMessage(orderMSG));
                    LogManager.GetLogger("ProcessADTA08Order").Info("ADT message: " + orderMSG);
                    mesg = parser.Parse(orderMSG, "2.7");
                    adt = mesg as NHapi.Model.V27.Message.ADT_A01;
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger("ProcessADTA08Order").Fatal("Exception when parsing ADTA08. Message: " + orderMSG, ex);
                    ack.MSA.AcknowledgmentCode.Value = "AE"; //Error
                    ack.GetERR().HL7ErrorCode.Text.Value = "207";
                    ack.GetERR().ApplicationErrorCode.Text.Value = "100";
                    ack.GetERR().DiagnosticInformation.Value = "Exception: " + ex.Message;
                    string xmlReturn2 = parser.Encode(ack);
                    log.Info(String.Format("Return to HIS: \r\n{0}", xmlReturn2));
                    // A parse failure returns here, so the common reply block below is not reached
                    // on this path.
                    return Base64Encode(xmlReturn2);
                }

                PID pid = adt.PID;
                PV1 pv1 = adt.PV1;
                // The insurance segment comes from the first INSURANCE group.
                IN1 in1 = adt.GetINSURANCE().IN1;

                // The action "RF" means only an existing patient can match, and a missing one
                // gives null. The empty order type makes the PV1 patient class decide the patient
                // type.
                var patient = AddOrUpdatePatientFromHL7Segment(pid, pv1, in1, "", "RF");
                if (patient != null)
                {
                    // Copies the updated patient data into the case studies that hold copies of
                    // it.
                    _studyRepository.UpdatePatientInfo(patient);
                    // The incoming control id is echoed only on success. Error replies keep MSA-2
                    // empty.
                    ack.MSA.MessageControlID.Value = adt.MSH.MessageControlID.Value;
                    ack.MSA.AcknowledgmentCode.Value = "AA";
                }
                else
                {
                    ack.MSA.AcknowledgmentCode.Value = "AE";
                    ack.GetERR().HL7ErrorCode.Text.Value = "207";
                    ack.GetERR().ApplicationErrorCode.Text.Value = "100";
                    ack.GetERR().DiagnosticInformation.Value = "Không tìm thấy bệnh nhân có mã " + pid.GetPatientIdentifierList(0).IDNumber.Value;
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace and inner exception go to the log. The exception message
                // goes back to the HIS in ERR.
                log.Fatal("Exception. " + ex.StackTrace + " - " + ex.InnerException?.ToString());
                ack.MSA.AcknowledgmentCode.Value = "AE"; //Error
                ack.GetERR().HL7ErrorCode.Text.Value = "207";
                ack.GetERR().ApplicationErrorCode.Text.Value = "100";
                ack.GetERR().DiagnosticInformation.Value = "Exception: " + ex.Message;
            }
            {
                // Runs after both the success path and the outer catch, since neither returns.
                string xmlReturn = parser.Encode(ack);
                log.Info(String.Format("Return to HIS: \r\n{0}", xmlReturn));
                return Base64Encode(xmlReturn);
            }
        }

        /// <summary>
        /// Applies an ORU^R01 result to an approved report: microscopic description, consultation
        /// text, and the read and approve doctors. The reply is an ApiResponse that wraps the
        /// base64 ACK.
        /// </summary>
        [HttpPost("/api/UpdateResult")]
        public object UpdateResult([FromBody]HL7MessageRequest hl7Request)
        {
            string orderMSG = hl7Request.message;

            // Response ACK
            var parser = new PipeParser();

            DateTime now = DateTime.Now;
            string messageControlId = ObjectId.GenerateNewId().ToString();
            ACK ack = new ACK();
            ack.MSH.EncodingCharacters.Value = "^~\\&";
            ack.MSH.SendingApplication.NamespaceID.Value = "DPS";
            ack.MSH.SendingFacility.NamespaceID.Value = "CYRETRO";
            ack.MSH.ReceivingApplication.NamespaceID.Value = "HIS";
            ack.MSH.ReceivingFacility.NamespaceID.Value = _setting.Value.HISName;
            ack.MSH.DateTimeOfMessage.SetLongDateWithFractionOfSecond(now);
            ack.MSH.MessageType.MessageCode.Value = "ACK";
            ack.MSH.MessageType.TriggerEvent.Value = "ADT^A08";
            ack.MSH.MessageType.MessageStructure.Value = "ACK";
            ack.MSH.MessageControlID.Value = messageControlId;
            ack.MSH.ProcessingID.ProcessingID.Value = "P";
            ack.MSH.ProcessingID.ProcessingMode.Value = "Production";
            ack.MSH.VersionID.VersionID.Value = "2.7";
            ack.MSH.AcceptAcknowledgmentType.Value = "AL";
            ack.MSH.ApplicationAcknowledgmentType.Value = "AL";
            ack.MSH.CountryCode.Value = "VNM";

            var charSet = ack.MSH.GetCharacterSet(0);
            if (charSet != null)
            {
                charSet.Value = "UNICODE UTF-8";
            }

            // Errors are collected here, but only the first entry is copied into the ACK.
            HL7ACKErrs errs = new HL7ACKErrs();

            try
            {
                // The loop body runs once. Each break jumps past the rest of the checks after
                // recording one error, so the first failing check decides the reply.
                do
                {
                    ORU_R01 oru = null;
                    try
                    {
                        NHapi.Base.Model.IMessage mesg = parser.Parse(AddNewLine(PreProcessMessage(orderMSG)), "2.7");
                        oru = mesg as ORU_R01;
                    }
                    catch (Exception ex)
                    {
                        _log.Fatal("parsing ORU error");
                        // Every entry here, including errors, uses "AA" as the acknowledgement
                        // code. The failure shows only in the ERR codes and the diagnostic text.
                        // The argument order is acknowledgement, application error, HL7 error,
                        // diagnostic.
                        errs.AddError("AA", "8", "100", "Exception: " + ex.Message);
                        break;
                    }

                    ORU_R01_PATIENT_RESULT _PATIENT_RESULT = oru.GetPATIENT_RESULT();
                    var obr = _PATIENT_RESULT.GetORDER_OBSERVATION();
                    var OBRx = obr.OBR;

                    // The placer order number must match the OBRCode of a stored case study.
                    string obrCode = OBRx.PlacerOrderNumber.EntityIdentifier.Value; //required
                    if (string.IsNullOrEmpty(obrCode))
                    {
                        errs.AddError("AA", "1", "1", "Không có mã chỉ định");
                        break;
                    }

                    // The case study is only checked for existence. Nothing on it is changed.
                    var caseStudy = _studyRepository.GetByOBRCode(obrCode);
                    if (caseStudy == null)
                    {
                        errs.AddError("AA", "4", "4", "Không tìm thấy chỉ định");
                        break;
                    }

                    // The report id comes from the OBR filler order number, which is separate from
                    // the placer number used above.
                    var report = _reportRepository.GetById(OBRx.FillerOrderNumber.EntityIdentifier.Value); //required
                    if (report == null)
                    {
                        errs.AddError("AA", "8", "8", "Không tìm thấy báo cáo");
                        break;
                    }
                    else
                    {
                        // Results are accepted only for reports in the Approved state. Any other
                        // state is named in the error text.
                        if (report.State != (int)Constants.ReportState.Approved)
                        {
                            errs.AddError("AA", "8", "8", "Báo cáo đang " + report.GetStringState());
                            break;
                        }
                    }

                    // A result with no OBSERVATION groups is rejected before anything is written.
                    if (obr.OBSERVATIONRepetitionsUsed == 0)
                    {
                        errs.AddError("AA", "2", "2", "Không có kết quả");
                        break;
                    }

                    string microbodyDescribe = "";
                    string consultation = "";
                    string readDoctorCode = "";
                    string readDoctorName = "";
                    string approveDoctorCode = "";
                    string approveDoctorName = "";
                    //get default value
                    string resultReadDoctor = _setting.Value.DefaultHISDoctorId;
                    string resultReadDoctorName = _setting.Value.DefaultHISDoctorName;
                    string resultApproveDoctor = _setting.Value.DefaultHISTechnicianId;
                    string resultApproveDoctorName = _setting.Value.DefaultHISTechnicianName;



                    // Only OBX values typed as CWE are read. The observation identifier picks the
                    // target field, and a later OBX with the same identifier overwrites an earlier
                    // one.
                    for (int c = 0; c < obr.OBSERVATIONRepetitionsUsed; c++)
                    {
                        var OXB_segment = obr.GetOBSERVATION(c);
                        var OXB = OXB_segment.OBX;
                        if (OXB_segment.OBX.GetObservationValue(0).Data is NHapi.Model.V27.Datatype.CWE)
                        {
                            var cwe = (NHapi.Model.V27.Datatype.CWE)OXB.GetObservationValue(0).Data;
                            if (OXB.ObservationIdentifier.Identifier.Value == "22635-7")
                            {
                                microbodyDescribe = cwe.Identifier.Value;
                            }
                            else if (OXB.ObservationIdentifier.Identifier.Value == "34574-4")
                            {
                                consultation = cwe.Identifier.Value;
                            }
                        }
                    }

                    //PRT.1 O Set ID - PRT
                    //PRT.2 R Participation ID: Mã quan hệ bác sỹ
                    //  RP: Referring Provider;(DR)
                    //  GP: General Practitioner; (cond)
                    //  OP: Ordering Provider;
                    //  PP: Primary Care Provider;
                    //  SP: Specimen Source Provider;
                    //  SC: Scheduling Provider;
                    //  PI: Attending Provider;(attending)
                    //  AI: Admitting Provider;
                    //PRT.4 R Participation Person PL BD
                    //PRT.4.1 R Person Identifier PL AD
                    //PRT.4.2 O Person Time PL BD
                    report.ReadDoctor = resultReadDoctor;
                    report.ApproveDoctor = resultApproveDoctor;

                    // PRT role AI fills the read doctor and PI fills the approve doctor. With
                    // several PRT segments of one role, the last one wins.
                    for (int c = 0; c < obr.PRTRepetitionsUsed; c++)
                    {
                        var PRT = obr.GetPRT(c);
                        string participation = PRT.Participation.Identifier.Value;
                        //name
                        string participationName = PRT.GetParticipationPerson(0).FamilyName.Surname.Value;
                        if (participation == "AI")
                        {
                            readDoctorCode = PRT.GetParticipationPerson(0).PersonIdentifier.Value;
                            readDoctorName = participationName;
                        }
                        else if (participation == "PI")
                        {
                            approveDoctorCode = PRT.GetParticipationPerson(0).PersonIdentifier.Value;
                            approveDoctorName = participationName;
                        }
                    }

                    // HIS staff codes are mapped to local users. An unknown code keeps the default
                    // id set above.
                    if (!string.IsNullOrEmpty(readDoctorCode))
                    {
                        var readDoctor = _usersRepository.GetUserByHisCode(readDoctorCode);
                        if (readDoctor != null)
                        {
                            report.ReadDoctor = readDoctor.Id;
                        }
                    }

                    if (!string.IsNullOrEmpty(approveDoctorCode))
                    {
                        var approveDoctor = _usersRepository.GetUserByHisCode(approveDoctorCode);
                        if (approveDoctor != null)
                        {
                            report.ApproveDoctor = approveDoctor.Id;
                        }
                    }

                    // Both fields are set even when no matching OBX was found, so an empty string
                    // replaces any earlier text.
                    report.MicrobodyDescribe = microbodyDescribe;
                    report.Consultation = consultation;
                    // The approve time is the moment this result is applied, not a time taken from
                    // the message.
                    report.ApproveTime = DateTime.Now;
                    _reportRepository.Update(report.Id, report);
                } while (false);
            }
            catch (Exception ex)
            {
                // Exceptions from the repositories or from missing segments end up here as a
                // single error entry.
                _log.Fatal("Exception. " + ex.StackTrace + " - " + ex.InnerException?.ToString());
                errs.AddError("AA", "8", "8", "Exception " + ex.Message);
            }

            // With no errors, a success entry with codes "0" is added so the ACK always has a
            // first entry to copy.
            if (errs.errors.Count == 0)
                errs.AddError("AA", "0", "0", "Cập nhật thành công");

            // All four ACK fields come from the first recorded entry only.
            ack.MSA.AcknowledgmentCode.Value = errs.errors.First().AcknowledgmentCode;
            ack.GetERR().HL7ErrorCode.Text.Value = errs.errors.First().HL7ErrorCode;
            ack.GetERR().ApplicationErrorCode.Text.Value = errs.errors.First().ApplicationErrorCode;
            ack.GetERR().DiagnosticInformation.Value = errs.errors.First().DiagnosticInformation;
            string xmlReturn = parser.Encode(ack);
            _log.Info(String.Format("Return to HIS: \r\n{0}", xmlReturn));
            return new ApiResponse<string>(Base64Encode(xmlReturn));
        }
        #endregion

        #region support function

        /// <summary>
        /// Finds a patient by the first PID-3 identifier and overwrites its demographics from PID,
        /// PV1 and IN1, then adds or updates the record. It returns null only when no patient has
        /// the code and hl7Action is not "NW". Example: action "RF" with an unknown code gives
        /// null, and ProcessOrder answers AE 207.
        /// </summary>
        private Models.Patient AddOrUpdatePatientFromHL7Segment(PID pid, PV1 pv1, IN1 inv, string hl7PatientType, string hl7Action)
        {
            ILog log = LogManager.GetLogger("ProcessOrder");

            Patient patient = null;
            string code = pid.GetPatientIdentifierList(0).IDNumber.Value;
            string patientCode = code;

            // A missing or unparsable birth date gives a YOB of 1900 and a null DOB.
            DateTime? dob = pid.DateTimeOfBirth.Parse2Date();
            int yob = dob != null ? dob.Value.Year : 1900;

            //lay patient ra, neu ko thi them moi
            var patients = _patientRepository.GetByCode(patientCode);
            bool isNew = false;
            if (patients.Count == 0)
            {
                // Only a new order may create a patient. Every other action needs an existing one.
                if (!hl7Action.Equals("NW"))
                {
                    log.Info("AddOrUpdatePatientFromHL7Segment not exist patient with code: " + patientCode + " and YOB: " + yob);
                    return null;
                }

                patient = new Patient();
                patient.SetNewId();
                patient.PatientCode = patientCode;
                isNew = true;
            }
            else
            {
                // With duplicate codes, the first patient returned is updated and the others are
                // left untouched.
                if (patients.Count > 1)
                {
                    log.Info("AddOrUpdatePatientFromHL7Segment found more than one patient -> get the first patient, patient code: " + patientCode + ", found: " + patients.Count);
                }

                patient = patients[0];
                log.Info("AddOrUpdatePatientFromHL7Segment existing patient, Id: " + patient.Id);
                isNew = false;
            }

            //cap nhat thong tin
            patient.PatientsName = pid.GetPatientName(0).FamilyName.Surname.Value;
            // The unsigned name is recalculated from the new name on every update.
            patient.PatientsUnsignedName = Utilities.Utilities.ConvertToUnSign(patient.PatientsName);
            patient.YOB = yob;
            patient.DOB = dob;
            patient.Address = GetPatientAddress(pid);
            // "M" becomes "1", and any other value, including empty, becomes "0".
            patient.PatientsSex = pid.AdministrativeSex.Identifier.Value == "M" ? "1" : "0";

            // Without an IN1 segment, existing insurance data is cleared rather than kept.
            if (inv != null)
            {
                patient.BHYT = inv.HealthPlanID.Identifier.Value;
                patient.ValidDateBHYT = inv.PlanEffectiveDate.Parse2Date();
                patient.ExpireDateBHYT = inv.PlanExpirationDate.Parse2Date();
            }
            else
            {
                patient.BHYT = "";
                patient.ValidDateBHYT = null;
                patient.ExpireDateBHYT = null;
            }

            // The faculty is the PV1-3 facility, falling back to the point of care when the
            // facility is blank.
            string faculty = pv1.AssignedPatientLocation.Facility.NamespaceID.Value;
            if (string.IsNullOrWhiteSpace(faculty))
            {
                faculty = pv1.AssignedPatientLocation.PointOfCare.NamespaceID.Value;
            }
            patient.Faculty = faculty;
            patient.Room = pv1.AssignedPatientLocation.Room.NamespaceID.Value;
            patient.SickBed = pv1.AssignedPatientLocation.Bed.NamespaceID.Value;

            patient.PatientFrom = Constants.From.HIS;

            // An order type passed in by the caller takes precedence. Otherwise the PV1 patient
            // class is used.
            if (string.IsNullOrWhiteSpace(hl7PatientType))
            {
                hl7PatientType = pv1.PatientClass.Identifier.Value;
            }

            // "I" maps to "0". Every other value, including empty, maps to "1".
            patient.PatientType = hl7PatientType == "I" ? "0" : "1";

            //phoneNo
            string phoneNo = pid.GetPatientTelecommunicationInformation(0).TelephoneNumber.Value;
            if (string.IsNullOrWhiteSpace(phoneNo))
            {
                phoneNo = pid.GetPatientTelecommunicationInformation(0).LocalNumber.Value;
            }
            if (string.IsNullOrWhiteSpace(phoneNo))
            {
                phoneNo = pid.GetPhoneNumberHome(0).TelephoneNumber.Value;
            }
            if (string.IsNullOrWhiteSpace(phoneNo))
            {
                phoneNo = pid.GetPhoneNumberHome(0).LocalNumber.Value;
            }
            if (string.IsNullOrWhiteSpace(phoneNo))
            {
                phoneNo = pid.GetPhoneNumberBusiness(0).TelephoneNumber.Value;
            }
            if (string.IsNullOrWhiteSpace(phoneNo))
            {
                phoneNo = pid.GetPhoneNumberBusiness(0).LocalNumber.Value;
            }
            patient.PhoneNo = phoneNo;

            // Add returns the stored record, which replaces the local object. An update keeps the
            // matched patient's id.
            if (isNew)
            {
                patient = _patientRepository.Add(patient);
                log.Info("AddOrUpdatePatientFromHL7Segment added new patient, Id: " + patient.Id);
            }
            else
            {
                _patientRepository.Update(patient.Id, patient);
                log.Info("AddOrUpdatePatientFromHL7Segment updated patient, Id: " + patient.Id);
            }
            return patient;
        }

        /// <summary>
        /// Applies one order group according to hl7Action. It returns the case study with Success,
        /// or null with a ResultCode that says why. NW needs a non-null patient. CA and SS never
        /// read the patient argument and only log it.
        /// </summary>
        private CaseStudy AddOrUpdateStudyFromHL7Segment(OMI_O23 omi, OMI_O23_ORDER orcSeg, string hl7Action, Patient patient, out ResultCode resultCode)
        {
            ILog log = LogManager.GetLogger("ProcessOrder");

            // The actor name written to the audit log for HL7-driven changes.
            string createUserName = "HIS System";

            NHapi.Model.V27.Segment.ORC _ORC = orcSeg.ORC;
            var OBR = orcSeg.OBR;

            string orderId = orcSeg.OBR.PlacerOrderNumber.EntityIdentifier.Value;
            // The caller already checks this, but a blank placer number here returns
            // OBRCode_Invalid instead of writing anything.
            if (string.IsNullOrWhiteSpace(orderId))
            {
                log.Error("ProcessOrder OBRCode null !!!");
                resultCode = ResultCode.OBRCode_Invalid;
                return null;
            }

            log.Info("ProcessOrder, hl7Action: " + hl7Action + ", OBRCode: " + orderId);

            // The ordering doctor comes from OBR-16 first, then ORC-12. A blank result is stored
            // as "".
            string doctor = GetOrderDoctor(OBR.GetOrderingProvider(0));
            if (string.IsNullOrWhiteSpace(doctor))
            {
                doctor = GetOrderDoctor(_ORC.GetOrderingProvider(0));
            }
            doctor = string.IsNullOrWhiteSpace(doctor) ? "" : doctor;

            // The date falls back in order: ORC order effective time, OBR observation time, ORC
            // transaction time, then ORC filler expected time. The first one that parses wins.
            DateTime? estimateDate = _ORC.OrderEffectiveDateTime.Parse2Date();
            if (!estimateDate.HasValue)
            {
                estimateDate = OBR.ObservationDateTime.Parse2Date();
            }
            if (!estimateDate.HasValue)
            {
                estimateDate = _ORC.DateTimeOfTransaction.Parse2Date();
            }
            if (!estimateDate.HasValue)
            {
                estimateDate = _ORC.FillerSExpectedAvailabilityDateTime.Parse2Date();
            }

            // The expected date prefers ORC's filler expected time and falls back to the date
            // found above.
            var newExpectedDateTime = _ORC.FillerSExpectedAvailabilityDateTime.Parse2Date();
            if (!newExpectedDateTime.HasValue)
            {
                newExpectedDateTime = estimateDate;
            }

            OMI_O23_PATIENT patientIn = omi.PATIENT;
            var PV1 = patientIn.PATIENT_VISIT.PV1;

            if (hl7Action.Equals("NW") || hl7Action.Equals("RF"))
            {
                CaseStudy newCaseStudy = null;
                // NW rejects an existing case study with this OBR code unless it is cancelled. A
                // cancelled one is reused with its existing id and refilled; otherwise a new id is
                // generated.
                if (hl7Action.Equals("NW"))
                {
                    newCaseStudy = _studyRepository.GetByOBRCode(orderId);
                    if (newCaseStudy != null && newCaseStudy.CsStatus != (int)CaseStudyStateV2.CANCEL)
                    {
                        log.Error("Exsits casestudy with obr code: " + orderId + " !!!");
                        resultCode = ResultCode.CaseStudy_AlreadyExist;
                        return null;
                    }

                    if (newCaseStudy == null)
                    {
                        newCaseStudy = new CaseStudy();
                        newCaseStudy.SetNewId();
                    }

                    newCaseStudy.OBRCode = orderId;
                    // Stores the ORC placer number next to the OBR placer number used as the
                    // lookup key.
                    newCaseStudy.ORCCode = _ORC.PlacerOrderNumber.EntityIdentifier.Value;
                    newCaseStudy.PatientId = patient.Id;
                    //MODAL
                    newCaseStudy.ModalityCode = "WSI";
                    var universal = OBR.UniversalServiceIdentifier;
                    newCaseStudy.ModalityName = (universal == null) ? "" : universal.Text.Value;
                    // If none of the four date fields parsed, .Value throws here. The exception
                    // goes up to ProcessOrder's catch, which answers AE.
                    newCaseStudy.ModalityTime = estimateDate.Value;
                    newCaseStudy.ModalityDoctor = doctor;

                    //VISIT
                    newCaseStudy.VisitCode = PV1.VisitNumber.IDNumber.Value;
                    newCaseStudy.CreatedTime = DateTime.Now;
                    newCaseStudy.Conclusion = "";
                    newCaseStudy.ConclusionUnsigned = "";
                    newCaseStudy.BodyPart = "";
                    // State is reset to 0, separate from CsStatus, which is handled below.
                    newCaseStudy.State = 0;
                    newCaseStudy.IsDeleted = false;
                    newCaseStudy.IsElients = false;
                    newCaseStudy.SlideCount = 0;
                    newCaseStudy.RequestType = "0";
                }
                else
                {
                    // RF only refreshes an existing case study. An unknown OBR code gives
                    // CaseStudy_NotExist.
                    newCaseStudy = _studyRepository.GetByOBRCode(orderId);
                    if (newCaseStudy == null)
                    {
                        log.Error("ProcessOrder not exist CaseStudy with OBRCode: " + orderId + " !!!");
                        resultCode = ResultCode.CaseStudy_NotExist;
                        return null;
                    }
                }

                // A cancelled case study that is reordered (NW) or refreshed (RF) goes back to
                // NEW.
                if (newCaseStudy.CsStatus == (int)CaseStudyStateV2.CANCEL)
                {
                    newCaseStudy.CsStatus = (int)CaseStudyStateV2.NEW;
                }
                newCaseStudy.ClinicalDiagnosis = Utilities.Utilities.RemoveTabAndNewLine(OBR.RelevantClinicalInformation.Value);
                newCaseStudy.CSType = Constants.From.HIS;
                var universalService = OBR.UniversalServiceIdentifier;
                // The service text from OBR-4 fills both ModalityName and Description, for both NW
                // and RF.
                newCaseStudy.ModalityName = (universalService == null) ? "" : universalService.Text.Value;
                newCaseStudy.ModalityDoctor = doctor;
                newCaseStudy.Description = (universalService == null) ? "" : universalService.Text.Value;
                newCaseStudy.ModifiedDate = DateTime.Now;
                newCaseStudy.EstimateDate = newExpectedDateTime;
                newCaseStudy.PatientCode = patient.PatientCode;
                newCaseStudy.PatientName = patient.PatientsName;
                newCaseStudy.PatientUnsignedName = patient.PatientsUnsignedName;
                // The branch is overwritten from settings on every NW or RF, not only on insert.
                newCaseStudy.BranchId = _setting.Value.DefaultBranchId;
                newCaseStudy.BranchName = _setting.Value.DefaultBranchName;
                // The facility is chosen by the configured field list. With no list, it is stored
                // as "".
                newCaseStudy.OrderFacility = GetOrderingFacility(omi, orcSeg);
                // SourceHospital takes the OBR specimen source field.
                newCaseStudy.SourceHospital = orcSeg.OBR.SpecimenSource.Value;

                // Insert only for NW whose id is not stored yet. A reused cancelled record under
                // NW, and every RF, is updated instead.
                if (hl7Action.Equals("NW") && _studyRepository.GetById(newCaseStudy.Id) == null)
                {
                    CaseStudy newCS = _studyRepository.Add(newCaseStudy);
                    // Share link generation follows only the insert path, not updates.
                    _shareCaseStudyService.CheckAndGenLinkShare(null, newCaseStudy.Id);

                    _logService.Save(newCaseStudy, createUserName, Constants.OBJECT_ID_EMPTY, patient, Constants.LogType.CaseStudy_Insert, "Thêm ca thăm khám", newCaseStudy.ModalityCode, newCS.Id);
                    log.Info("ProcessOrder added new caseStudy");
                }
                else
                {
                    _studyRepository.Update(newCaseStudy.Id, newCaseStudy);
                    _logService.Save(newCaseStudy, createUserName, Constants.OBJECT_ID_EMPTY, patient, Constants.LogType.CaseStudy_Update, "Cập nhật ca thăm khám", newCaseStudy.ModalityCode, newCaseStudy.Id);
                    log.Info("ProcessOrder updated caseStudy, id: " + newCaseStudy.Id);
                }

                resultCode = ResultCode.Success;
                return newCaseStudy;
            }
            else if (hl7Action.Equals("CA"))
            {
                CaseStudy cs = _studyRepository.GetByOBRCode(orderId);
                if (cs == null)
                {
                    log.Error("ProcessOrder not exist CaseStudy with OBRCode: " + orderId + " !!!");
                    resultCode = ResultCode.CaseStudy_NotExist;
                    return null;
                }

                // Relies on the numeric order of CaseStudyStateV2: any CsStatus at or below
                // PUBLISHED can be cancelled, and anything higher is refused.
                if (cs.CsStatus <= (int)CaseStudyStateV2.PUBLISHED)
                {
                    log.Info("ProcessOrder cancelling caseStudy, id: " + cs.Id);
                    cs.CsStatus = (int)CaseStudyStateV2.CANCEL;
                    _studyRepository.Update(cs.Id, cs);
                    // The patient argument is null on this path and is passed to the audit log as
                    // is.
                    _logService.Save(cs, createUserName, Constants.OBJECT_ID_EMPTY, patient, Constants.LogType.CaseStudy_WSIStatus, "Hủy chỉ định", cs.ModalityCode, cs.Id);
                    log.Info("ProcessOrder cancelled.");

                    resultCode = ResultCode.Success;
                    return cs;
                }
                else
                {
                    log.Error("ProcessOrder cancel is denied because of current status: " + cs.CsStatus + " !!!");
                    resultCode = ResultCode.CaseStudy_Status_Invalid;
                    return null;
                }
            }
            else if (hl7Action.Equals("SS"))
            {
                // A status query returns the stored record unchanged. ProcessOrder reads CsStatus
                // from it.
                CaseStudy cs = _studyRepository.GetByOBRCode(orderId);
                if (cs == null)
                {
                    log.Error("ProcessOrder not exist CaseStudy with OBRCode: " + orderId + " !!!");
                    resultCode = ResultCode.CaseStudy_NotExist;
                    return null;
                }

                resultCode = ResultCode.Success;
                return cs;
            }

            // Reached for any action other than NW, RF, CA or SS.
            resultCode = ResultCode.Unknown_HL7Action;
            return null;
        }

        /// <summary>
        /// Decodes, normalises and parses an order message as HL7 v2.7. It returns null when any
        /// step throws or when the result is not an OMI_O23, and it logs the message at both steps.
        /// </summary>
        public static OMI_O23 GetOMI23(string orderMSG)
        {
            try
            {
                var parser = new PipeParser();
                NHapi.Base.Model.IMessage mesg = null;
                orderMSG = AddNewLine(PreProcessMessage(orderMSG));
                LogManager.GetLogger("ProcessOrder").Info("OMI message: " + orderMSG);
                mesg = parser.Parse(orderMSG, "2.7");
                return mesg as OMI_O23;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("ProcessOrder").Fatal("Exception. Message: " + orderMSG, ex);
                return null;
            }
        }

        /// <summary>
        /// Normalises line breaks so the pipe parser finds its segment ends. A literal backslash
        /// followed by r (two characters) becomes a real CR LF; a lone CR becomes CR LF. Blank
        /// input is returned unchanged, and surrounding double quotes are stripped at the end.
        /// </summary>
        public static string AddNewLine(string msg)
        {
            if (string.IsNullOrWhiteSpace(msg))
            {
                return msg;
            }

            msg = msg.Replace("\n", "\r\n");
            msg = msg.Replace("\r", "\r\n");
            msg = msg.Replace("\\r", "\r\n");
            msg = msg.Replace("\r\r\n", "\r\n");
            msg = msg.Replace("\r\r\r\n", "\r\n");
            return msg.Trim('"');
        }

        /// <summary>
        /// The HL7-wide logger that UpdateResult writes to. The other methods get named loggers
        /// locally.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger("HL7");
        /// <summary>
        /// Static, so every controller instance shares it. ProcessOrder locks on it to run one
        /// order message at a time.
        /// </summary>
        private static readonly object _processOrderLock = new object();

        /// <summary>
        /// The JSON body of every HL7 endpoint. message holds the HL7 text in base64, because each
        /// endpoint decodes it through PreProcessMessage before parsing.
        /// </summary>
        public class HL7MessageRequest
        {
            public string message
            {
                get;
                set;
            }
        }
        /// <summary>
        /// One acknowledgement outcome: the MSA acknowledgement code plus the ERR application code,
        /// HL7 code and diagnostic text.
        /// </summary>
        public class HL7ACKErr
        {
            public string AcknowledgmentCode
            {
                get;
                set;
            }
            public string ApplicationErrorCode
            {
                get;
                set;
            }
            public string HL7ErrorCode
            {
                get;
                set;
            }
            public string DiagnosticInformation
            {
                get;
                set;
            }
        }
        /// <summary>
        /// A list of outcomes that UpdateResult fills as it checks the message. Only the first
        /// entry reaches the ACK.
        /// </summary>
        public class HL7ACKErrs
        {
            public List<HL7ACKErr> errors { get; set; } = new List<HL7ACKErr>();
            public void AddError(string AcknowledgmentCode, string ApplicationErrorCode, string HL7ErrorCode, string DiagnosticInformation)
            {
                this.errors.Add(new HL7ACKErr
                {
                    AcknowledgmentCode = AcknowledgmentCode,
                    ApplicationErrorCode = ApplicationErrorCode,
                    HL7ErrorCode = HL7ErrorCode,
                    DiagnosticInformation = DiagnosticInformation
                });
            }
        }

        /// <summary>
        /// The outcome of AddOrUpdateStudyFromHL7Segment, which ProcessOrder turns into ACK codes
        /// and text.
        /// </summary>
        private enum ResultCode
        {
            Success = 0,
            OBRCode_Invalid = 1,
            CaseStudy_AlreadyExist = 2,
            CaseStudy_NotExist = 3,
            CaseStudy_Status_Invalid = 4,
            Unknown_HL7Action = 5
        }

        #region Functions support HL7

        //support functions
        public static string PreProcessMessage(string orderMSG)
        {
            // Only base64-decodes. Input that is not valid base64 throws a FormatException from
            // Convert, which each caller's catch turns into an AE reply.
            return Base64Decode(orderMSG);
        }

        /// <summary>
        /// Encodes the text as UTF-8 bytes and then as base64. Null gives null.
        /// </summary>
        public static string Base64Encode(string plainText)
        {

            if (plainText == null)
            {
                return null;
            }
            var bytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Pads the input to a multiple of four characters, then decodes it and reads the bytes as
        /// UTF-8. Null gives null.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            if (base64EncodedData == null)
            {
                return null;
            }
            base64EncodedData = NormalizeBase64(base64EncodedData);
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
        /// <summary>
        /// The same padding and decoding as Base64Decode, but it returns the raw bytes instead of a
        /// string.
        /// </summary>
        public static byte[] Base64Decode2Bytes(string base64EncodedData)
        {
            if (base64EncodedData == null)
            {
                return null;
            }
            base64EncodedData = NormalizeBase64(base64EncodedData);
            return Convert.FromBase64String(base64EncodedData);
        }

        /// <summary>
        /// Pads with '=' up to the next multiple of four. Example: length 10 gives 4 * (13 / 4) =
        /// 12, adding "==", while length 12 stays at 12. A length that leaves a remainder of 1 gets
        /// "===", which Convert still rejects.
        /// </summary>
        public static string NormalizeBase64(string base64EncodedData)
        {
            return base64EncodedData.PadRight(4 * ((base64EncodedData.Length + 3) / 4), '=');
        }

        #endregion

        #endregion

        /// <summary>
        /// Builds one address line from the first PID-11 repetition. Street-or-mailing and street
        /// name are joined with no separator. Other designation goes in front, then city and state
        /// follow, each joined by GetAddressSeperation. Example: street "12 A", other "W3", city
        /// "C" gives "W3, 12 A, C" with the default separator.
        /// </summary>
        private static string GetPatientAddress(PID pID)
        {
            string address = "";
            var patientAddress = pID.GetPatientAddress();
            if (patientAddress != null && patientAddress.FirstOrDefault() != null)
            {
                var add = patientAddress.FirstOrDefault();
                if (add != null)
                {
                    if (add.StreetAddress != null)
                    {
                        if (add.StreetAddress.StreetOrMailingAddress != null)
                        {
                            address = add.StreetAddress.StreetOrMailingAddress.Value;
                        }
                        if (add.StreetAddress.StreetName != null)
                        {
                            address = address + add.StreetAddress.StreetName.Value;
                        }
                    }
                    if (add.OtherDesignation != null && !string.IsNullOrWhiteSpace(add.OtherDesignation.Value))
                    {
                        address = add.OtherDesignation.Value + (address == "" ? "" : GetAddressSeperation() + address);
                    }
                    if (add.City != null && !string.IsNullOrWhiteSpace(add.City.Value))
                    {
                        if (address != "")
                        {
                            address += GetAddressSeperation();
                        }
                        address += add.City.Value;
                    }
                    if (add.StateOrProvince != null && !string.IsNullOrWhiteSpace(add.StateOrProvince.Value))
                    {
                        if (address != "")
                        {
                            address += GetAddressSeperation();
                        }
                        address += add.StateOrProvince.Value;
                    }
                }
            }
            return address;
        }

        /// <summary>
        /// The separator is read from the AddressSeperation app setting through
        /// ConfigurationManager on each call. A blank or missing setting gives ", ".
        /// </summary>
        private static string GetAddressSeperation()
        {
            string seperation = System.Configuration.ConfigurationManager.AppSettings["AddressSeperation"];
            if (!string.IsNullOrWhiteSpace(seperation))
            {
                return seperation;
            }
            return ", ";
        }

        /// <summary>
        /// Builds a doctor label from an XCN: surname first, else given name, prefixed with the
        /// degree when both are present, else the person identifier. Example: degree "MD" and
        /// surname "X" give "MD X".
        /// </summary>
        private static string GetOrderDoctor(XCN xCN)
        {
            string doctorName = xCN.FamilyName.Surname.Value;
            if (string.IsNullOrWhiteSpace(doctorName))
            {
                doctorName = xCN.GivenName.Value;
            }
            if (!string.IsNullOrWhiteSpace(doctorName) && !string.IsNullOrWhiteSpace(xCN.DegreeEgMD.Value))
            {
                doctorName = xCN.DegreeEgMD.Value + " " + doctorName;
            }
            if (string.IsNullOrWhiteSpace(doctorName))
            {
                doctorName = xCN.PersonIdentifier.Value;
            }
            return doctorName;
        }

        /// <summary>
        /// Tries the configured fields in order and returns the first non-blank value. PV1-3 and
        /// ORC-13 fall back from facility to point of care. Unknown field names are skipped, and an
        /// empty list gives "".
        /// </summary>
        private string GetOrderingFacility(OMI_O23 omi, OMI_O23_ORDER order)
        {
            if (omi == null)
            {
                return "";
            }

            string orderingFacility = "";
            foreach (var s in GetOrderingFacilityFields())
            {
                if (s.Equals("PV1-3"))
                {
                    orderingFacility = omi.PATIENT.PATIENT_VISIT.PV1.AssignedPatientLocation.Facility.NamespaceID.Value;
                    if (string.IsNullOrWhiteSpace(orderingFacility))
                    {
                        orderingFacility = omi.PATIENT.PATIENT_VISIT.PV1.AssignedPatientLocation.PointOfCare.NamespaceID.Value;
                    }
                }
                else if (s.Equals("ORC-21"))
                {
                    orderingFacility = order.ORC.GetOrderingFacilityName(0).OrganizationName.Value;
                }
                else if (s.Equals("ORC-13"))
                {
                    orderingFacility = order.ORC.EntererSLocation.Facility.NamespaceID.Value;
                    if (string.IsNullOrWhiteSpace(orderingFacility))
                    {
                        orderingFacility = order.ORC.EntererSLocation.PointOfCare.NamespaceID.Value;
                    }
                }
                else if (s.Equals("OBR-18"))
                {
                    orderingFacility = order.OBR.PlacerField1.Value;
                }
                else if (s.Equals("OBR-19"))
                {
                    orderingFacility = order.OBR.PlacerField2.Value;
                }
                else if (s.Equals("OBR-20"))
                {
                    orderingFacility = order.OBR.FillerField1.Value;
                }
                else if (s.Equals("OBR-21"))
                {
                    orderingFacility = order.OBR.FillerField2.Value;
                }

                if (!string.IsNullOrWhiteSpace(orderingFacility))
                {
                    return orderingFacility;
                }
            }
            return orderingFacility;
        }
        private IEnumerable<string> GetOrderingFacilityFields()
        {
            if (string.IsNullOrWhiteSpace(_setting.Value.OrderFacilityFields))
            {
                return new List<string>();
            }
            // Splits the setting on commas, drops blank entries and trims the rest. Example:
            // "PV1-3, ,ORC-21" gives ["PV1-3", "ORC-21"]. The names must match
            // GetOrderingFacility's strings exactly, including case.
            return _setting.Value.OrderFacilityFields.Split(',').Where(en => !string.IsNullOrWhiteSpace(en)).Select(en => { return en.Trim(); }).ToList();
        }
    }
}
