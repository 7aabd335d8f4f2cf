/*
 * Reads and saves the Pap smear result of a case study: a yes/no value per observation type, plus
 * the conclusion, microbody description and recommendation stored on the case study's report.
 * Reads are limited to the OT groups listed in the first Pap smear config record. On save, each
 * group that holds any of the posted types also gets its own observation, set true when at least
 * one posted type of that group is true. Observations are matched by case study and OT id, updated
 * when found and added when not, so repeated saves do not add duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.ItemView;
using Models.Request;
using Repository.IRepository;
using static Utilities.ErrorConstants;

namespace DPSApi.Controllers
{
    /// <summary>
    /// Routes under api/PapSmear; every action answers HTTP 200, and success, validation errors,
    /// not-found and exceptions travel inside the Result body.
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class PapSmearController : ControllerBase
    {
        /// <summary>
        /// Injected repositories are set once in the constructor and never reassigned; each action
        /// reaches the data only through them.
        /// </summary>
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly IPatientRepository _patientRepository;
        private readonly IReportRepository _reportRepository;
        private readonly IPapSmearConfigRepository _papSmearConfigRepository;
        private readonly IObservationRepository _observationRepository;
        private readonly IObservationTypeRepository _observationTypeRepository;
        private readonly IOTGroupRepository _oTGroupRepository;

        /// <summary>
        /// Shared static logger, written only from the catch blocks of the actions.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PapSmearController));

        public PapSmearController(ICaseStudyRepository caseStudyRepository, IPatientRepository patientRepository,
            IReportRepository reportRepository, IPapSmearConfigRepository papSmearConfigRepository,
            IObservationRepository observationRepository,  IObservationTypeRepository observationTypeRepository, IOTGroupRepository oTGroupRepository)
        {
            _caseStudyRepository = caseStudyRepository;
            _patientRepository = patientRepository;
            _reportRepository = reportRepository;
            _papSmearConfigRepository = papSmearConfigRepository;
            _observationRepository = observationRepository;
            _observationTypeRepository = observationTypeRepository;
            _oTGroupRepository = oTGroupRepository;
        }

        /// <summary>
        /// GET api/PapSmear/{casestudyId} builds one OTItem per observation type of the configured
        /// groups, plus the text of the first report.
        /// </summary>
        [Route("{casestudyId}")]
        [HttpGet]
        public ActionResult GetByCaseStudy(string casestudyId)
        {
            try
            {
                // Only the first config record counts; with none, the call succeeds but returns no
                // data.
                var papSmearConfig = _papSmearConfigRepository.GetAll().FirstOrDefault();
                if (papSmearConfig == null)
                {
                    return Ok(new Result(true));
                }

                var caseStudy = _caseStudyRepository.GetById(casestudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                //OTGroup
                List<OTGroup> oTGroups = new List<OTGroup>();
                List<ObservationType> observationTypes = new List<ObservationType>();
                List<String> otIds = new List<string>();
                // The OTId of each config entry is used as an OT group id, both for the group
                // lookup and the type lookup below.
                List<String> otgroupconfigIds = papSmearConfig.OTGroupConfigs.Select(t => t.OTId).ToList();
                if (otgroupconfigIds != null)
                {
                    oTGroups = _oTGroupRepository.GetByIds(otgroupconfigIds);
                    observationTypes = _observationTypeRepository.GetByOtGroupIds(otgroupconfigIds);
                    // From here on the ids of the types, not of the groups, drive the observation
                    // query and the item list.
                    otIds = observationTypes.Select(t => t.Id).ToList();
                }
                
                
                //Observation
                List<Observation> observations = _observationRepository.GetByCasestudyIdAndOTIds(otIds, casestudyId);

                //Report
                List<Report> reports = _reportRepository.GetByCaseStudyId(casestudyId);


                List<OTItem> OtItems = new List<OTItem>();
                foreach (var observationType in observationTypes)
                {
                    // Only the first observation per type is used; with none, the item keeps
                    // ValueBoolean at its default so the client sees no recorded answer.
                    var observation = observations.Where(t => t.OTId == observationType.Id).FirstOrDefault();
                    var item = new OTItem();
                    item.Id = observationType.Id;
                    item.OTGroupId = observationType.OTGroupId;
                    item.Name = observationType.Name;
                    item.Code = observationType.CodeOT;
                    if (observation != null)
                    {
                        item.ValueBoolean = observation.ValueBoolean;
                    }

                    OtItems.Add(item);
                }


                PapsmearResponse response = new PapsmearResponse();
                response.OTItems = OtItems;

                // The report text comes from the first report of the case study; with no report
                // these response fields stay unset.
                if (reports.Count > 0)
                {
                    response.Conclusion = reports[0].Consultation;
                    response.MicrobodyDescribe = reports[0].MicrobodyDescribe;
                    response.Recommendation = reports[0].Recommendation;
                }

                return Ok(new Result(true, response));
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as the EXCEPTION message instead of failing
                // the request.
                log.Error(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        
        /// <summary>
        /// POST api/PapSmear creates or updates the single report of the case study, then upserts
        /// one observation per posted type and per group of those types.
        /// </summary>
        [HttpPost]
        public ActionResult Save([FromBody] PapmearReportRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                // Stays true only when the case study has no report yet, choosing Add over Update
                // below.
                var isAddNew = true;

                //CaseStudy
                var caseStudy = _caseStudyRepository.GetById(request.CasestudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }

                //Report
                var reports = _reportRepository.GetByCaseStudyId(request.CasestudyId);
                // An existing report is reused and only its three text fields change; a new one
                // gets State 1 and OBJECT_ID_EMPTY for both doctor ids.
                Report report = new Report();
                if (reports.Count > 0)
                {
                    report = reports[0];
                    isAddNew = false;
                }
                else
                {
                    report.CaseStudyId = request.CasestudyId;
                    report.State = 1;
                    report.ReadDoctor = Utilities.Constants.OBJECT_ID_EMPTY;
                    report.ApproveDoctor = Utilities.Constants.OBJECT_ID_EMPTY;
                }

                report.Consultation = request.Conclusion;
                report.Recommendation = request.Recommendation;
                report.MicrobodyDescribe = request.MicrobodyDescribe;

                if (isAddNew)
                {
                    _reportRepository.Add(report);
                }
                else
                {
                    _reportRepository.Update(report.Id, report);
                }


                //Observation
                List<String> observationTypeIds = request.Observations.Select(t => t.OTId).ToList();
                // Same list instance as request.Observations, so the group entries appended below
                // land in the request object too.
                var observationConfirms = request.Observations;
                List<ObservationType> observationTypes = _observationTypeRepository.GetByIds(observationTypeIds);
                 
                // Pairs each posted type with its group so the posted values can be rolled up per
                // group.
                List<OTGroupOT> oTGroupOTs = observationTypes.Select(t => new OTGroupOT { OTGroupId = t.OTGroupId, OTId = t.Id }).ToList();

                List<String> otGroupIds = oTGroupOTs.Select(t => t.OTGroupId).Distinct().ToList();
                foreach (var item in otGroupIds)
                {
                    ObservationPapmearReportRequest observationPapmearReportRequest = new ObservationPapmearReportRequest();
                    observationTypeIds.Add(item);
                    var otIds = oTGroupOTs.Where(t => t.OTGroupId == item).Select(t => t.OTId).ToList();
                    // The condition reads as (type in group and has a value) ? value : false, so
                    // only explicit true values count: types A=true and B=null in group G give G
                    // true, while A=false and B=null give G false.
                    var otconfirmIds = observationConfirms.Where(t => otIds.Contains(t.OTId) && t.ValueBoolean.HasValue ? (bool)t.ValueBoolean : false).ToList();
                    if (otconfirmIds.Count > 0)
                    {
                        
                        observationPapmearReportRequest.OTId = item;
                        observationPapmearReportRequest.ValueBoolean = true;
                    }
                    else
                    { 
                        observationPapmearReportRequest.OTId = item;
                        observationPapmearReportRequest.ValueBoolean = false;
                    }
                    // The group's value is added beside the posted type values so both lookups
                    // below find it by OTId.
                    observationConfirms.Add(observationPapmearReportRequest);
                }
                
                // Fetches the observations that already exist for any of the type or group ids in
                // this case study.
                var observations = _observationRepository.GetByCasestudyIdAndOTIds(observationTypeIds, request.CasestudyId);

                // Each existing observation takes the first posted value with its OTId and is
                // saved; removing its OTId keeps the next loop from adding it again.
                foreach (var observation in observations)
                {
                    var observationRequest = observationConfirms.Where(t => t.OTId == observation.OTId).FirstOrDefault();
                    observation.ValueBoolean = observationRequest.ValueBoolean;
                    _observationRepository.Update(observation.Id, observation);
                    observationTypeIds.Remove(observation.OTId);
                }

                // Remaining ids have no observation yet; each gets a new one tied to the case
                // study and its patient.
                foreach (var otId in observationTypeIds)
                {
                    Observation observation = new Observation();
                    var observationRequest = observationConfirms.Where(t => t.OTId == otId).FirstOrDefault();
                    observation.OTId = otId;
                    observation.CasestudyId = caseStudy.Id;
                    observation.PatientId = caseStudy.PatientId;
                    observation.ValueBoolean = observationRequest.ValueBoolean;
                    _observationRepository.Add(observation);
                }

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }


        /// <summary>
        /// Pairs an OT group id with the id of one of its observation types; used only inside Save
        /// to group the posted values.
        /// </summary>
        public class OTGroupOT
        {
            public string OTGroupId { get; set; }
            public string OTId { get; set; }
        }
    }
}
