/*
 * Builds an HL7 v2.7 result message from a case study, its report and its patient. UpdateResult
 * posts the message as base64 inside JSON to the configured URL, then decodes the base64 ACK from
 * the answer's data field and passes it to ProcessACKR01, which only logs. GenerateORUR01 fills
 * MSH, PID and PV1, ORC and OBR, one PRT per known doctor and two OBX text observations. Doctor
 * codes and names come from the users repository. Failures inside UpdateResult are logged and
 * swallowed, so its caller is never told whether the result arrived.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Microsoft.Extensions.Options;
using Models;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NHapi.Base.Parser;
using NHapi.Model.V27.Datatype;
using NHapi.Model.V27.Group;
using NHapi.Model.V27.Message;
using Repository;
using Repository.IRepository;
using Utilities;

namespace DPSApi.Helpers
{
    /// <summary>
    /// Sends an approved report back to the HIS as HL7 v2.7 ORU^R01 (the message that
    /// CaseStudyForHisController.UpdateResult reads) and logs the ACK it answers.
    /// </summary>
    public class HL7HelperService : IHL7HelperService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(HL7HelperService));
        /// <summary>
        /// Static, so every scoped instance reuses one client and its connections.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly IOptions<AppSettings> _setting;
        private readonly IUsersRepository _usersRepository;

        public HL7HelperService(IOptions<AppSettings> setting, IUsersRepository usersRepository)
        {
            _setting = setting;
            _usersRepository = usersRepository;
        }

        public void UpdateResult(CaseStudy casestudy, Report report, Patient patient)
        {
            // Sending is off unless IsReturnResult is true and a URL is set. Otherwise nothing is
            // built or logged.
            if (!_setting.Value.IsReturnResult || string.IsNullOrWhiteSpace(_setting.Value.HodoResultUrl))
            {
                return;
            }
            try
            {
                string oru = GenerateORUR01(casestudy, report, patient);
                _log.Info("Send result to HIS: \r\n" + oru);
                // Same protocol as CaseStudyForHisController: {"message": base64} in, ApiResponse { data: base64 ACK } out.
                string body = JsonConvert.SerializeObject(new { message = Convert.ToBase64String(Encoding.UTF8.GetBytes(oru)) });
                // The async calls are waited on synchronously, so the calling thread blocks until
                // the HIS answers.
                var response = _httpClient.PostAsync(_setting.Value.HodoResultUrl, new StringContent(body, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                string answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                // A non-success status logs the body and stops without parsing an ACK.
                if (!response.IsSuccessStatusCode)
                {
                    _log.Error("HIS answered " + (int)response.StatusCode + ": " + answer);
                    return;
                }
                // The field name is matched ignoring case. A missing field gives null, the next
                // line then throws, and the catch logs it.
                var data = JObject.Parse(answer).GetValue("data", StringComparison.OrdinalIgnoreCase);
                ProcessACKR01(Encoding.UTF8.GetString(Convert.FromBase64String(data.ToString())));
            }
            catch (Exception ex)
            {
                // casestudy?. keeps the log call itself from throwing when the case study is null.
                _log.Error("Send result to HIS failed, OBRCode: " + casestudy?.OBRCode, ex);
            }
        }

        public string GenerateORUR01(CaseStudy casestudy, Report report, Patient patient)
        {
            ORU_R01 oru = new ORU_R01();
            oru.MSH.EncodingCharacters.Value = "^~\\&";
            oru.MSH.SendingApplication.NamespaceID.Value = "DPS";
            oru.MSH.SendingFacility.NamespaceID.Value = "CYRETRO";
            oru.MSH.ReceivingApplication.NamespaceID.Value = "HIS";
            oru.MSH.ReceivingFacility.NamespaceID.Value = _setting.Value.HISName;
            // Local time is used, not UTC.
            oru.MSH.DateTimeOfMessage.SetLongDateWithFractionOfSecond(DateTime.Now);
            oru.MSH.MessageType.MessageCode.Value = "ORU";
            oru.MSH.MessageType.TriggerEvent.Value = "R01";
            oru.MSH.MessageType.MessageStructure.Value = "ORU_R01";
            // A new ObjectId string gives each message a unique control id, which the ACK's MSA
            // segment refers back to.
            oru.MSH.MessageControlID.Value = ObjectId.GenerateNewId().ToString();
            oru.MSH.ProcessingID.ProcessingID.Value = "P";
            oru.MSH.ProcessingID.ProcessingMode.Value = "Production";
            oru.MSH.VersionID.VersionID.Value = "2.7";
            oru.MSH.AcceptAcknowledgmentType.Value = "AL";
            oru.MSH.ApplicationAcknowledgmentType.Value = "AL";
            oru.MSH.CountryCode.Value = "VNM";
            oru.MSH.GetCharacterSet(0).Value = "UNICODE UTF-8";

            ORU_R01_PATIENT_RESULT result = oru.GetPATIENT_RESULT();
            // Without a patient, PID and PV1 stay empty and the visit number is skipped too.
            if (patient != null)
            {
                var pid = result.PATIENT.PID;
                pid.GetPatientIdentifierList(0).IDNumber.Value = patient.PatientCode;
                pid.GetPatientName(0).FamilyName.Surname.Value = patient.PatientsName;
                pid.DateTimeOfBirth.Value = patient.DOB?.ToString("yyyyMMdd");
                // Only "1" maps to M; any other value, including null, is sent as F.
                pid.AdministrativeSex.Identifier.Value = patient.PatientsSex == "1" ? "M" : "F";
                var pv1 = result.PATIENT.VISIT.PV1;
                // Only "0" maps to inpatient I; anything else is sent as O.
                pv1.PatientClass.Identifier.Value = patient.PatientType == "0" ? "I" : "O";
                pv1.AssignedPatientLocation.PointOfCare.NamespaceID.Value = patient.Faculty;
                pv1.AssignedPatientLocation.Room.NamespaceID.Value = patient.Room;
                pv1.AssignedPatientLocation.Bed.NamespaceID.Value = patient.SickBed;
                pv1.VisitNumber.IDNumber.Value = casestudy.VisitCode;
            }

            ORU_R01_ORDER_OBSERVATION order = result.GetORDER_OBSERVATION();
            order.ORC.OrderControl.Value = "RE";
            order.ORC.PlacerOrderNumber.EntityIdentifier.Value = casestudy.ORCCode;
            // The report id fills both filler order numbers, tying the result to this report.
            order.ORC.FillerOrderNumber.EntityIdentifier.Value = report.Id;
            order.OBR.SetIDOBR.Value = "1";
            order.OBR.PlacerOrderNumber.EntityIdentifier.Value = casestudy.OBRCode;
            order.OBR.FillerOrderNumber.EntityIdentifier.Value = report.Id;
            order.OBR.UniversalServiceIdentifier.Text.Value = casestudy.ModalityName;
            // Without an approve time, the status-change field is left out.
            if (report.ApproveTime.HasValue)
            {
                order.OBR.ResultsRptStatusChngDateTime.SetLongDateWithFractionOfSecond(report.ApproveTime.Value);
            }
            // A status missing from CASESTUDY_STATUS_STRING is sent as F.
            order.OBR.ResultStatus.Value = Constants.CASESTUDY_STATUS_STRING.TryGetValue(casestudy.CsStatus, out string status) ? status : "F";

            // The reading doctor goes in as AI and the approving doctor as PI, each only when the
            // id is set and the user exists.
            AddParticipation(order, "AI", report.ReadDoctor);
            AddParticipation(order, "PI", report.ApproveDoctor);
            AddObservation(order, "22635-7", "Mô tả vi thể", report.MicrobodyDescribe);
            AddObservation(order, "34574-4", "Hội chẩn", report.Consultation);
            return new PipeParser().Encode(oru);
        }

        public void ProcessACKR01(string ack)
        {
            _log.Info("ACK from HIS: \r\n" + ack);
            // A message that parses as some type other than ACK gives null here.
            var message = new PipeParser().Parse(ack, "2.7") as ACK;
            if (message == null)
            {
                _log.Error("HIS answer is not an ACK");
                return;
            }
            var err = message.GetERR();
            string info = err.ApplicationErrorCode.Text.Value + " - " + err.DiagnosticInformation.Value;
            // Only AA counts as accepted; any other code is logged as an error together with the
            // ERR texts.
            if (message.MSA.AcknowledgmentCode.Value == "AA")
            {
                _log.Info("HIS accepted result, message: " + message.MSA.MessageControlID.Value + ", " + info);
            }
            else
            {
                _log.Error("HIS rejected result (" + message.MSA.AcknowledgmentCode.Value + "), HL7 error: " + err.HL7ErrorCode.Text.Value + ", " + info);
            }
        }

        private void AddParticipation(ORU_R01_ORDER_OBSERVATION order, string participation, string userId)
        {
            var user = string.IsNullOrEmpty(userId) ? null : _usersRepository.GetById(userId);
            if (user == null)
            {
                return;
            }
            // Using the current repetition count as the index appends a new PRT, so the added
            // doctors take repetitions 0, then 1.
            var prt = order.GetPRT(order.PRTRepetitionsUsed);
            prt.Participation.Identifier.Value = participation;
            prt.GetParticipationPerson(0).PersonIdentifier.Value = user.HisCode;
            prt.GetParticipationPerson(0).FamilyName.Surname.Value = user.FullName;
        }

        private void AddObservation(ORU_R01_ORDER_OBSERVATION order, string identifier, string name, string text)
        {
            if (!_setting.Value.HISUseHTML && text != null)
            {
                // When the HIS does not take HTML, every tag becomes a space, entities are decoded
                // and the ends are trimmed. For example, "<p>A &amp; B</p>" becomes "A & B".
                text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " ")).Trim();
            }
            // Asking for the repetition at the current count creates a new OBSERVATION, so the
            // count read on the next line is already one higher. The first OBX gets set ID 1 and
            // the second gets 2.
            var obx = order.GetOBSERVATION(order.OBSERVATIONRepetitionsUsed).OBX;
            obx.SetIDOBX.Value = order.OBSERVATIONRepetitionsUsed.ToString();
            obx.ValueType.Value = "CWE";
            obx.ObservationIdentifier.Identifier.Value = identifier;
            obx.ObservationIdentifier.Text.Value = name;
            obx.ObservationIdentifier.NameOfCodingSystem.Value = "LN";
            ((CWE)obx.GetObservationValue(0).Data).Identifier.Value = Utilities.Utilities.RemoveTabAndNewLine(text);
            obx.ObservationResultStatus.Value = "F";
        }
    }
}
