/*
 * Serves patient records over HTTP for lookup, creation, editing and search, and answers every
 * action with status 200 and a Result, including when validation fails. Adding and editing follow
 * one path: SetValue copies the request onto a Patient, ValidataPatient checks it, and
 * PatientsUnsignedName is derived from PatientsName before the write. New patients get the origin
 * From.DPS, and UpdatePatient refuses any patient whose origin is From.HIS. GetByCode adds details
 * from each patient's latest case study, and UpdatePatient passes its edits on to case studies
 * after saving the patient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using log4net;
using Helpers;
using Models;
using Models.Request;
using Repository.IRepository;
using Utilities;
using static Utilities.Constants;
using Newtonsoft.Json;
using Models.ItemView;

namespace DPSApi.Controllers
{
    [Authorize("Kỹ thuật viên")]
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class PatientController : ControllerBase
    {
        private readonly IPatientRepository _patientRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private static readonly ILog log = LogManager.GetLogger(typeof(PatientController));
        public PatientController(IPatientRepository patientRepository ,ICaseStudyRepository caseStudyRepository)
        {
            _patientRepository = patientRepository;
            _caseStudyRepository = caseStudyRepository;
        }
        [HttpGet("{id}")]
        public ActionResult GetPatientById(string id)
        {
            Patient patient = _patientRepository.GetById(id);
            return Ok(new Result(true, patient));
        }
        [HttpPost("{check}")]
        public ActionResult AddPatient(Boolean check, [FromBody] PatientRequest request)
        {
            // Model binding errors end the request before any entity is built, returned as a
            // Result made from ModelState.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            // Validate
            Result result = new Result();
            result.Errors = new List<ErrorObject>();
            Patient patient = new Patient();
            patient.SetValue(request);
            // Validation runs after SetValue, so it sees the values as mapped from the request,
            // and any error returns before the duplicate lookup or the insert.
            var errors = ValidataPatient(patient);
            if (errors.Count > 0)
            {
                result.Errors = errors;
                return Ok(result);
            }

            //validate check exist
            if (check)
            {
                // When check is true, possible duplicates found by CheckExistPaient (called with
                // the flags false, false, true) come back in JsonData with IsValid false, and
                // nothing is added. Posting again with check false skips this lookup and adds the
                // patient.
                var checkExist = _patientRepository.CheckExistPaient(patient, false, false, true);
                if (checkExist.Count > 0)
                {
                    result.IsValid = false;
                    result.JsonData = checkExist;
                    return Ok(result);
                }
            }
            // The unsigned name is recomputed from PatientsName on every add and edit. Setting the
            // origin to DPS keeps the record editable through UpdatePatient.
            patient.PatientsUnsignedName = Utilities.Utilities.ConvertToUnSign(patient.PatientsName);
            patient.PatientFrom = From.DPS;
            // Add
            var obj = _patientRepository.Add(patient);
            result.JsonData = obj;
            result.IsValid = true;
            return Ok(result);
        }

        

        [Authorize("Kỹ thuật viên")]
        [HttpGet("Code/{code}")]
        public ActionResult GetByCode(string code)
        {
            try
            {
                // An empty code gets a successful Result with no data rather than an error.
                if (string.IsNullOrEmpty(code))
                {
                    return Ok(new Result(true));
                }
                else
                {
                    List<PatientResponse> responses = new List<PatientResponse>();
                    List<Patient> lst = _patientRepository.GetByCode(code);

                    foreach (var  item  in lst)
                    {
                        // A JSON round trip copies each Patient into a PatientResponse, filling
                        // the properties whose names match. The visit fields are then set from the
                        // newest case study, or left at their defaults when the patient has none.
                        // This costs one case-study query per matching patient.
                        PatientResponse patientResponse = JsonConvert.DeserializeObject<PatientResponse>(JsonConvert.SerializeObject(item));
                        var caseStudy = _caseStudyRepository.GetLastByPatientId(item.Id);
                        if(caseStudy != null)
                        {
                            patientResponse.LastVistDate = caseStudy.CreatedDate;
                            patientResponse.Conclusion = caseStudy.Conclusion;
                        }    

                        responses.Add(patientResponse);
                    }    

                    return Ok(new Result(true, responses));
                }
               
            }
            catch (Exception ex)
            {

                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }


        [HttpPut("{id}")]
        public ActionResult UpdatePatient(string id, [FromBody] PatientRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            // Validate
            Result result = new Result();
            result.Errors = new List<ErrorObject>();
            // Edits are applied onto the stored entity, so any field SetValue does not touch keeps
            // its saved value.
            Patient patient = _patientRepository.GetById(id);
            if (patient == null)
            {
                return Ok(new Result("Không tìm thấy bệnh nhân"));
            }
            // A null origin counts as editable. Only an origin equal to From.HIS is refused, with
            // an error Result and no write.
            if(patient.PatientFrom == null || !patient.PatientFrom.Equals(From.HIS))
            {
                patient.SetValue(request);
                var errors = ValidataPatient(patient);
                if (errors.Count > 0)
                {
                    result.Errors = errors;
                    return Ok(result);
                }
                // Validation errors return before anything is saved. Once validation passes, the
                // name is refreshed, the patient is updated, and only then does UpdatePatientInfo
                // give case studies the new details.
                patient.PatientsUnsignedName = Utilities.Utilities.ConvertToUnSign(patient.PatientsName);
                // Update
                var obj = _patientRepository.Update(id, patient);

               


                // Update caseStudies
                _caseStudyRepository.UpdatePatientInfo(patient);
                return Ok(new Result(true, obj));

            }    
            else
            {
                return Ok(new Result("Không thể cập nhật bệnh nhân từ HIS"));
            }    
            
        }

        [HttpPost("Search")]
        public ActionResult SearchPatient(GeneralSearchRequest request)
        {
            // Keyword, Take and Skip go straight to SearchByName. Under [ApiController] this
            // complex parameter binds from the body by default.
            List<Patient> lst = _patientRepository.SearchByName(request.Keyword,request.Take,request.Skip);
            return Ok(new Result(true, lst));
        }
        /// <summary>
        /// Phone, email and CMND are each checked only when non-blank, so empty fields pass.
        /// Failures accumulate rather than stop the check, so a bad phone plus a bad email yields
        /// two errors.
        /// </summary>
        private List<ErrorObject> ValidataPatient(Patient patient)
        {
            List<ErrorObject> listErrors = new List<ErrorObject>();
            if (!string.IsNullOrWhiteSpace(patient.PhoneNo))
            {
                if (!ValidationObject.ValidPhoneNumber(patient.PhoneNo))
                {
                    ErrorObject error = new ErrorObject("Giá trị số điện thoại nhập vào chưa hợp lệ");
                    listErrors.Add(error);
                }
            }
            if (!string.IsNullOrWhiteSpace(patient.Email))
            {
                if (!ValidationObject.ValidEmail(patient.Email))
                {
                    ErrorObject error = new ErrorObject("Giá trị Email nhập vào chưa hợp lệ");
                    listErrors.Add(error);
                }
            }
            if (!string.IsNullOrWhiteSpace(patient.CMND))
            {
                if (!ValidationObject.ValidCMND(patient.CMND))
                {
                    ErrorObject error = new ErrorObject("Giá trị CMND nhập vào chưa hợp lệ");
                    listErrors.Add(error);
                }
            }
            return listErrors;
        }
    }
}
