/*
 * Exposes HTTP endpoints for listing, creating, updating, soft-deleting and searching labels, with
 * all storage handled by the injected ILabelRepository. Create and Update follow the same steps:
 * validate the model state, look for an existing label with the same name through GetExist, then
 * copy the LabelRequest fields onto the entity and persist it. Update also checks for a matching
 * color. Every outcome, including validation and lookup failures, comes back as an HTTP 200
 * response, usually wrapping a Result, so callers must read the payload rather than the status
 * code.
 */
using System;
using System.Linq;
using DPSApi.Helper;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.ItemView;
using Models.Request;
using Repository.IRepository;
using Utilities;

namespace DPSApi.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class LabelController : ControllerBase
    {
        /// <summary>
        /// Shared by all instances; exceptions caught in the write actions are logged here at Fatal
        /// level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(LabelController));

        private readonly ILabelRepository _labelRepository;

        public LabelController(ILabelRepository labelRepository)
        {
            _labelRepository = labelRepository;
        }

        [HttpGet("Enable")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetEnable()
        {
            var labels = _labelRepository.GetEnable();
            return Ok(new Result(true, labels));
        }

        [HttpGet]
        [ShareAuthorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetAll()
        {
            var labels = _labelRepository.GetAll();
            return Ok(new Result(true, labels));
        }

        [HttpPost]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Create([FromBody] LabelRequest request)
        {
            // Invalid models are answered with the ModelState errors wrapped in a Result, not with
            // a 400 status.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                // A non-null match on Name means the name is already taken, and creation stops
                // before anything is written.
                var labelExist = _labelRepository.GetExist("Name", request.Name);
                if (labelExist != null)
                {
                    return Ok(new Result("Tên nhãn đã tồn tại"));
                }

                var model = new Label();
                model.Name = request.Name;
                model.Priority = request.Priority;
                model.Color = request.Color;
                model.Disable = request.Disable;

                _labelRepository.Add(model);

                return Ok(new Result(true, model));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPut("{id}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Update(string id, [FromBody] LabelRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var label = _labelRepository.GetById(id);
                if (label == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                var labelExist = _labelRepository.GetExist("Name", request.Name);
                // The match is ignored when it is the label being edited, so saving a label
                // without renaming it passes, while another label with that name blocks the
                // update.
                if (labelExist != null && labelExist.Id != id)
                {
                    return Ok(new Result("Tên nhãn đã tồn tại"));
                }

                // Color must also be unique, with the same exemption for the label's own id. This
                // check runs only after the name check has passed.
                var color = _labelRepository.GetExist("Color", request.Color);
                if (color != null && color.Id != id)
                {
                    return Ok(new Result("Màu đã tồn tại"));
                }

                label.Name = request.Name;
                label.Priority = request.Priority;
                label.Color = request.Color;
                label.Disable = request.Disable;

                // The fetched entity is modified in place and written back under the route id.
                _labelRepository.Update(id, label);
                return Ok(new Result(true, label));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpDelete("{id}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Delete(string id)
        {
            try
            {
                var label = _labelRepository.GetById(id);
                if(label == null)
                {
                    return Ok(new Result("Không tồn tại label"));
                }

                // Deletion is soft: the record stays, and only IsDeleted is set before it is
                // written back through Update.
                label.IsDeleted = true;
                _labelRepository.Update(id, label);
                return Ok(new Result(true, label));
            }
            catch(Exception e)
            {
                log.Fatal(e);
                return Ok(ErrorConstants.CommonMessage.EXCEPTION);
            }
        }

        [HttpPost("Search")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Search([FromBody] SearchAndSortRequest request)
        {
            var totalRecord = 0;
            // The repository fills totalRecord through the ref argument with the full match count,
            // which is returned in PageResponse alongside the page of labels.
            var labels = _labelRepository.SearchByName(request.Keyword, request.Take, request.Skip, ref totalRecord, request.SortField, request.SortDir);

            return Ok(new Result(true, new PageResponse(totalRecord, labels)));
        }
    }
}
