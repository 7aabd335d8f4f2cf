/*
 * Manages Pap smear templates: named, coded presets of conclusion, microbody description and
 * recommendation, each with per-OT-group rows of preset yes/no values per observation type. A
 * template is read with its group rows, listed by keyword or by a paged search, created, replaced
 * or deleted. Create and update both refuse a name or code already held by another template and
 * require every posted OT group to exist; create also requires a Pap smear config and accepts only
 * the groups it lists. Group rows are stored apart from the template and linked to it by the
 * template id, so the template id must be known before the rows are written.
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
    /// Routes under api/PapSmearTemplate; every outcome, including validation errors and
    /// exceptions, is returned with HTTP 200 inside a Result.
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class PapSmearTemplateController : ControllerBase
    {
        private readonly IPapSmearTemplateRepository _papSmearTemplateRepository;
        private readonly IPapSmearConfigRepository _papSmearConfigRepository;
        private readonly IPapSmearOTGroupRepository _papSmearOTGroupRepository;
        private readonly IOTGroupRepository _oTGroupRepository;
        private readonly IObservationTypeRepository _observationTypeRepository;

        private static readonly ILog log = LogManager.GetLogger(typeof(PapSmearTemplateController));

        public PapSmearTemplateController(IPapSmearTemplateRepository papSmearTemplateRepository, IPapSmearConfigRepository papSmearConfigRepository, IPapSmearOTGroupRepository papSmearOTGroupRepository, IOTGroupRepository oTGroupRepository,
            IObservationTypeRepository observationTypeRepository)
        {
            _papSmearTemplateRepository = papSmearTemplateRepository;
            _papSmearConfigRepository = papSmearConfigRepository;
            _papSmearOTGroupRepository = papSmearOTGroupRepository;
            _oTGroupRepository = oTGroupRepository;
            _observationTypeRepository = observationTypeRepository;
        }

        /// <summary>
        /// GET api/PapSmearTemplate/{id} returns the template together with its group rows, or a
        /// "template does not exist" message.
        /// </summary>
        [Route("{id}")]
        [HttpGet]
        public ActionResult GetInfo(string id)
        {
            try
            {
                var papsmearTemplate = _papSmearTemplateRepository.GetById(id);
                if (papsmearTemplate == null)
                {
                    return Ok(new Result("Không tồn tại mẫu"));
                }
                var papSmearOTGroups = _papSmearOTGroupRepository.GetByTemplateId(papsmearTemplate.Id);
                return Ok(new Result(true, new { papsmearTemplate, papSmearOTGroups }));
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// GET with a keyword query returns templates matched by name; this action has no try
        /// block, so an exception is not turned into a Result here.
        /// </summary>
        [HttpGet]
        public ActionResult Get(string keyword)
        {
            var results = _papSmearTemplateRepository.GetByName(keyword);
            return Ok(new Result(true, results));
        }

        /// <summary>
        /// Paged search: the repository fills totalItem through the out parameter, and it is
        /// returned with the page of results.
        /// </summary>
        [Route("Search")]
        [HttpPost]
        public ActionResult Search([FromBody] SearchAndSortRequest request)
        {
            var totalItem = 0;
            var results = _papSmearTemplateRepository.GetByName(request, out totalItem);
            return Ok(new Result(true, new PageResponse(totalItem, results)));
        }

        //HttpPost
        [HttpPost]
        public ActionResult Post([FromBody] Models.Request.PapSmearTemplateRequest request)
        {
            // Create: the request must pass model validation before any lookup runs.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                //PapSmearConfig
                var papSmearConfig = _papSmearConfigRepository.GetAll().FirstOrDefault();
                // Templates cannot be created until a Pap smear config exists, because the allowed
                // OT groups come from it.
                if (papSmearConfig == null)
                {
                    return Ok(new Result("Hệ thống chưa cấu hình PapSmear"));
                }


                //check exits papsmearTemplate Name
                var check = _papSmearTemplateRepository.GetExist("Name", request.Name);
                // GetExist looks up a template by the named field; any match blocks creation,
                // first for Name, then for Code.
                if (check != null)
                {
                    return Ok(new Result("Tên đã tồn tại"));
                }
                //check exits papsmearTemplate Code
                check = _papSmearTemplateRepository.GetExist("Code", request.Code);
                if (check != null)
                {
                    return Ok(new Result("Mã đã tồn tại"));
                }


                // As in the Pap smear controller, the config entries' OTId values are treated as
                // OT group ids.
                List<String> otgroupconfigIds = papSmearConfig.OTGroupConfigs.Select(t => t.OTId).ToList();
                // check PapSmearOTGroupRequest OTGroupId
                List<String> otgroupIds = request.PapSmearOTGroupRequests.Select(t => t.OTGroupId).ToList();
                // Except leaves the posted group ids missing from the config; any leftover rejects
                // the request, e.g. posted [G1, G3] with config [G1, G2] leaves G3.
                var isConfig = !otgroupIds.Except(otgroupconfigIds).Any();
                if (!isConfig)
                {
                    return Ok(new Result("OTGroup bạn chọn chưa được cấu hình"));
                }
                List<OTGroup> oTGroups = _oTGroupRepository.GetByIds(otgroupIds);
                // Existence is checked by count, e.g. three posted ids with one unknown return two
                // groups and the request is rejected.
                if (oTGroups.Count != otgroupIds.Count)
                {
                    return Ok(new Result("Không tồn tại OT Group"));
                }


                PapSmearTemplate papsmearTemplate = new PapSmearTemplate();
                // The id is set before the group rows are built so each row can carry it as
                // PapSmearTemplateId.
                papsmearTemplate.SetNewId();
                papsmearTemplate.Name = request.Name;
                papsmearTemplate.Code = request.Code;
                papsmearTemplate.Conclusion = request.Conclusion;
                papsmearTemplate.MicrobodyDescribe = request.MicrobodyDescribe;
                papsmearTemplate.Recommendation = request.Recommendation;
                //OTItemRequests
                foreach (var item in request.PapSmearOTGroupRequests)
                {
                    PapSmearOTGroup papSmearOTGroup = new PapSmearOTGroup();
                    papSmearOTGroup.OTGroupId = item.OTGroupId;
                    papSmearOTGroup.PapSmearTemplateId = papsmearTemplate.Id;
                    // Each posted OT value is copied as an OTTemplateValue; its OT id is not
                    // checked against the group here.
                    papSmearOTGroup.OTValues = item.OTTemplateRequests.Select(t => new OTTemplateValue
                    {
                        OTId = t.OTId,
                        ValueBoolean = t.ValueBoolean
                    }).ToList();
                    _papSmearOTGroupRepository.Add(papSmearOTGroup);
                }
                // The template record is written after its group rows.
                _papSmearTemplateRepository.Add(papsmearTemplate);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        //HttpPut
        [HttpPut]
        [Route("{id}")]
        public ActionResult Post(string id, [FromBody] Models.Request.PapSmearTemplateRequest request)
        {
            // Update (HTTP PUT, named Post): validates the model, then replaces the template's
            // fields and all its group rows.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                //check exits papsmearTemplate
                var papsmearTemplate = _papSmearTemplateRepository.GetById(id);
                if (papsmearTemplate == null)
                {
                    return Ok(new Result("Không tồn tại mẫu"));
                }

                //check exits papsmearTemplate Name
                var check = _papSmearTemplateRepository.GetExist("Name", request.Name);
                // A name or code match is accepted when it is this template itself, so saving
                // unchanged values succeeds.
                if (check != null && check.Id != id)
                {
                    return Ok(new Result("Tên đã tồn tại"));
                }
                //check exits papsmearTemplate Code
                check = _papSmearTemplateRepository.GetExist("Code", request.Code);
                if (check != null && check.Id != id)
                {
                    return Ok(new Result("Mã đã tồn tại"));
                }

                List<String> otgroupIds = request.PapSmearOTGroupRequests.Select(t => t.OTGroupId).ToList();
                List<OTGroup> oTGroups = _oTGroupRepository.GetByIds(otgroupIds);
                // Same count-based existence check of the posted OT groups as in create.
                if (oTGroups.Count != otgroupIds.Count)
                {
                    return Ok(new Result("Không tồn tại OT Group"));
                }

                // Only the text fields are overwritten; the template keeps its id.
                papsmearTemplate.Name = request.Name;
                papsmearTemplate.Code = request.Code;
                papsmearTemplate.Conclusion = request.Conclusion;
                papsmearTemplate.MicrobodyDescribe = request.MicrobodyDescribe;
                papsmearTemplate.Recommendation = request.Recommendation;

                //Delete PapSmearOTGroups
                var papSmearOTGroups = _papSmearOTGroupRepository.GetByTemplateId(id);
                // Existing group rows are deleted before the posted ones are added, so the result
                // holds exactly the posted groups.
                foreach (var item in papSmearOTGroups)
                {
                    _papSmearOTGroupRepository.Delete(item);
                }
                //OTItemRequests
                foreach (var item in request.PapSmearOTGroupRequests)
                {
                    PapSmearOTGroup papSmearOTGroup = new PapSmearOTGroup();
                    papSmearOTGroup.OTGroupId = item.OTGroupId;
                    papSmearOTGroup.PapSmearTemplateId = papsmearTemplate.Id;
                    papSmearOTGroup.OTValues = item.OTTemplateRequests.Select(t => new OTTemplateValue
                    {
                        OTId = t.OTId,
                        ValueBoolean = t.ValueBoolean
                    }).ToList();
                    _papSmearOTGroupRepository.Add(papSmearOTGroup);
                }

                // The template is updated last, after its group rows have been replaced.
                _papSmearTemplateRepository.Update(id, papsmearTemplate);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        //HttpDelete
        [HttpDelete]
        [Route("{id}")]
        public ActionResult Delete(string id)
        {
            // DELETE api/PapSmearTemplate/{id}: an unknown id returns the "template does not
            // exist" message.
            try
            {
                var papsmearTemplate = _papSmearTemplateRepository.GetById(id);
                if (papsmearTemplate == null)
                {
                    return Ok(new Result("Không tồn tại mẫu"));
                }

                // Deletes the template record through its repository.
                _papSmearTemplateRepository.Delete(papsmearTemplate);
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }
    }
}
