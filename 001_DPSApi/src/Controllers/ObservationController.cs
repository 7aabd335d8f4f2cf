/*
 * Saves a batch of observation values for one case study as an upsert keyed by OTId. The OTIds
 * from the request are first used to load the observations that already exist for that case study.
 * Each of those is updated and its OTId is struck from the list. Each OTId left over becomes a new
 * Observation linked to the case study and its patient. The class-level Authorize attribute covers
 * the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request;
using Repository.IRepository;
using Utilities;

namespace DPSApi.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [Produces("application/json")]
    [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
    public class ObservationController : ControllerBase
    {
        private readonly IFormRepository _formRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly IObservationTypeRepository _observationTypeRepository;
        private readonly IObservationRepository _observationRepository;

        private readonly ILog log = LogManager.GetLogger(typeof(ObservationController));

        public ObservationController(IFormRepository formRepository, IObservationTypeRepository observationTypeRepository,
            IObservationRepository observationRepository, ICaseStudyRepository caseStudyRepository)
        {
            _formRepository = formRepository;
            _observationRepository = observationRepository;
            _observationTypeRepository = observationTypeRepository;
            _caseStudyRepository = caseStudyRepository;
        }

        [HttpPost("Multi")]
        public ActionResult SaveObservations([FromBody] SaveFormRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                // The case study must exist, because its Id and PatientId are copied onto newly
                // created observations.
                var caseStudy = _caseStudyRepository.GetById(request.CasestudyId);
                if (caseStudy == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                // This list doubles as the work list: matched ids are removed below, so only ids
                // without a stored observation remain. Example: request ids A, B and C, with
                // stored observations for A and C, leave B, so A and C are updated and one
                // observation is added for B.
                var OTIds = request.Observations.Select(t => t.OTId).ToList();
                var observations = _observationRepository.GetByCasestudyIdAndOTIds(OTIds, request.CasestudyId);
                foreach (var observation in observations)
                {
                    // The request entry is found by matching OTId; when several entries share an
                    // id, FirstOrDefault takes the first.
                    var observationRequest = request.Observations.Where(t => t.OTId == observation.OTId).FirstOrDefault();
                    observation.SetValue(observationRequest);
                    _observationRepository.Update(observation.Id, observation);

                    // Removing the id here keeps the second loop from creating a new observation
                    // for an id that was just updated.
                    OTIds.Remove(observation.OTId);
                }

                foreach (var otId in OTIds)
                {
                    var observation = new Observation();
                    var observationRequest = request.Observations.Where(t => t.OTId == otId).FirstOrDefault();
                    observation.OTId = otId;
                    observation.CasestudyId = caseStudy.Id;
                    observation.PatientId = caseStudy.PatientId;
                    observation.SetValue(observationRequest);

                    _observationRepository.Add(observation);
                }
                // Success carries no data, only the true flag.
                return Ok(new Result(true));
            }
            catch(Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
    }
}
