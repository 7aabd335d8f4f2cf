/*
 * Serves and edits one PapSmearConfig: the first record from GetAll is treated as the
 * configuration, and writes insert a new record when none exists or update the existing one. Post
 * replaces body part ids, OTGroup configs, text fields, UseGroup and cell types. PostSeverity adds
 * or edits one entry in the Severities list. Both refuse ids whose lookup returns fewer records
 * than were sent. GetInfo resolves the stored ids into OTGroup, ObservationType and BodyPart
 * records for display. Failures return HTTP 200 Results, and caught exceptions are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MongoDB.Bson;
using Newtonsoft.Json;
using Repository;
using Repository.IRepository;
using DPSApi.Helper;
using Models;
using Models.Request;
using Utilities;
using Models.ItemView;
using static Utilities.Constants;
using static Utilities.ErrorConstants;
using Helpers;

namespace DPSApi.Controllers
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class PapSmearConfigController : ControllerBase
    {
        #region ctor
        /// <summary>
        /// Holds the configuration; every action here reads only the first record it returns.
        /// </summary>
        private readonly IPapSmearConfigRepository _papSmearConfigRepository;
        private readonly IOTGroupRepository _oTGroupRepository;
        private readonly IBodyPartRepository _bodyPartRepository;
        private readonly IObservationTypeRepository _observationTypeRepository;
        public PapSmearConfigController(
            IPapSmearConfigRepository papSmearConfigRepository,
            IOTGroupRepository oTGroupRepository,
            IBodyPartRepository bodyPartRepository,
             IObservationTypeRepository observationTypeRepository)
        {
            _papSmearConfigRepository = papSmearConfigRepository;
            _oTGroupRepository = oTGroupRepository;
            _bodyPartRepository = bodyPartRepository;
            _observationTypeRepository = observationTypeRepository;
        }
        #endregion
        [HttpGet("Info")]
        public ActionResult GetInfo()
        {
            try
            {
                // With no stored config, a success Result without data is returned.
                var config = _papSmearConfigRepository.GetAll().FirstOrDefault();
                if (config == null)
                {
                    return Ok(new Result(true));
                }
                var OTGroups = new List<OTGroup>();
                var observationTypes = new List<ObservationType>();
                // The group configs' OTIds feed two lookups: the OTGroup records themselves, and
                // the ObservationTypes belonging to those groups through GetByOtGroupIds.
                var otGroupIds = config.OTGroupConfigs.Select(t => t.OTId).ToList();
                if (otGroupIds != null)
                {
                    OTGroups = _oTGroupRepository.GetByIds(otGroupIds);

                    observationTypes =  _observationTypeRepository.GetByOtGroupIds(otGroupIds);
                }

                var bodyParts = new List<BodyPart>();
                var bodyPartIds = config.BodyPartIds;
                if (bodyPartIds != null)
                {
                    // Body parts are resolved only when ids are stored; otherwise the response
                    // carries an empty list.
                    bodyParts = _bodyPartRepository.GetByIds(bodyPartIds);
                }
                // Each severity holds a list of OT ids. They are flattened, so [a,b] and [b,c]
                // give [a,b,b,c], and resolved with one GetByIds call. The response's Severities
                // is therefore a flat ObservationType list, not grouped per severity.
                var otIdList = config.Severities.Select(t => t.OTIds).ToList();
                var otIds = new List<string>();
                foreach (var item in otIdList)
                {
                    otIds.AddRange(item);
                }
                var severityObservationTypes = _observationTypeRepository.GetByIds(otIds);
                // The raw config is returned beside the resolved records, so the client can map
                // its ids to them.
                var data = new
                {
                    OTGroupConfigs = OTGroups,
                    Severities = severityObservationTypes,
                    BodyParts = bodyParts,
                    PapSmearConfig = config,
                    ObservationTypes = observationTypes
                };
                return Ok(new Result(true, data));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [HttpGet]
        public ActionResult Get()
        {
            try
            {
                // Returns the first config unresolved, or a success Result with no data when none
                // exists.
                var config = _papSmearConfigRepository.GetAll().FirstOrDefault();
                return Ok(new Result(true, config));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        #region Create

        [HttpPost]
        [Authorize("Quản lý danh mục")]
        public ActionResult Post([FromBody] PapSmearConfigRequest request)
        {
            // Records whether the config must be inserted rather than updated at the end.
            var add = false;
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                var data = _papSmearConfigRepository.GetAll().FirstOrDefault();

                if (data == null)
                {
                    data = new PapSmearConfig();
                    add = true;
                }

                // BodyPartIds and OTGroupConfigs are reset first, so omitting either in the
                // request clears it. An early validation return exits before any save, so the
                // reset is not stored.
                data.BodyPartIds = new List<string>();
                if (request.BodyPartIds != null)
                {

                    var bodyParts = _bodyPartRepository.GetByIds(request.BodyPartIds);
                    // Existence is checked by count: ids [p1,p2] with only p1 stored return one
                    // record, 1 != 2, and the request is refused.
                    if (request.BodyPartIds.Count != bodyParts.Count)
                    {
                        return Ok(new Result("Không tồn tại vị trí lấy mẫu"));
                    }

                    data.BodyPartIds = request.BodyPartIds;
                }
                data.OTGroupConfigs = new List<OTGroupConfig>();
                if (request.OTGroupConfigs != null)
                {
                    var otIds = request.OTGroupConfigs.Select(t=>t.OTId).ToList();

                    var otGroups = _oTGroupRepository.GetByIds(otIds);
                    // Same count rule as for body parts, applied to the OTGroup ids of the
                    // configs.
                    if (request.OTGroupConfigs.Count != otGroups.Count)
                    {
                        return Ok(new Result("Không tồn tại OTGroup"));
                    }
                    var otGroupConfigs = new List<OTGroupConfig>();
                    foreach (var item in request.OTGroupConfigs)
                    {
                        var otGroupConfig = new OTGroupConfig();
                        // Each request item is copied into a new OTGroupConfig through SetData,
                        // and the list replaces the stored one.
                        otGroupConfig.SetData(item);
                        otGroupConfigs.Add(otGroupConfig);
                    }
                    data.OTGroupConfigs = otGroupConfigs;
                }

                // These three values are taken from the request without checks.
                data.TextFields = request.TextFields;
                data.UseGroup = request.UseGroup;
                data.CellTypes = request.CellTypes;
                // Inserts the config created above, or updates the existing one by its Id.
                if (add)
                {
                    _papSmearConfigRepository.Add(data);

                }
                else
                {
                    _papSmearConfigRepository.Update(data.Id, data);
                }

                return Ok(new Result(true, data));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("Severity")]
        [Authorize("Quản lý danh mục")]
        public ActionResult PostSeverity([FromBody] SeverityRequest request)
        {
            var add = false;
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                var data = _papSmearConfigRepository.GetAll().FirstOrDefault();
                if (data == null)
                {
                    data = new PapSmearConfig();
                    add = true;
                }
                var otIds = request.OTIds;
                // Duplicates are removed before the count check, so [a,a,b] is checked as [a,b]
                // against two fetched records.
                otIds = otIds.Distinct().ToList();
                var observationTypes = _observationTypeRepository.GetByIds(otIds);
                if (observationTypes.Count != otIds.Count)
                {
                    return Ok(new Result("Không tồn tại OT"));
                }
                var itemAdd = false;
                var severity = new Severity();
                // An Id equal to OBJECT_ID_EMPTY means a new severity, whose Id comes from
                // data.GenerateId(). Any other Id must match an entry already in Severities, or
                // the request is refused below.
                if (request.Id != Constants.OBJECT_ID_EMPTY)
                {
                    severity = data.Severities.FirstOrDefault(t=>t.Id == request.Id);
                } else
                {
                    severity.Id = data.GenerateId();
                    itemAdd = true;
                }
                if (severity == null)
                {
                    return Ok(new Result("Không tồn tại mức độ nghiêm trọng"));
                }
                // SetData copies the request onto the found or new severity. Found entries are
                // edited inside data.Severities, so only new ones need appending.
                severity.SetData(request);
                if (itemAdd)
                {
                    data.Severities.Add(severity);
                }

                // Same insert-or-update choice as in Post, saving the whole config with the
                // changed Severities.
                if (add)
                {
                    _papSmearConfigRepository.Add(data);

                }
                else
                {
                    _papSmearConfigRepository.Update(data.Id, data);
                }

                return Ok(new Result(true, data));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        #endregion
        /// <summary>
        /// Static log4net logger used by every catch block in this controller.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(PapSmearConfigController));
}
}
