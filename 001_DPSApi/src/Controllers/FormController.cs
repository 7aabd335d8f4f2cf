/*
 * Creates, edits, reads, searches and deletes report/print form templates (MForm) over HTTP, with
 * every outcome, errors included, returned as 200 OK wrapping a Result. AddForm is the single
 * write path: an empty Id means create with a generated id, while a valid ObjectId means
 * load-and-update. Before saving, AddForm checks that each observation type id exists and that the
 * name is unique for the form type. The two read endpoints load a form and attach its observation
 * types. Each action logs any exception at Fatal and answers with the common exception message.
 */
using DPSApi.Helper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Models;
using Newtonsoft.Json;
using Repository;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;

namespace DPSApi.Controllers
{
    using Helpers;
    using log4net;
    using Models.ItemView;
    using Models.Request;
    using Microsoft.AspNetCore.Http;

    [ApiController]
    [Route("api/[controller]")]
    [Produces("application/json")]
    public class FormController : ControllerBase
    {
        /// <summary>
        /// One logger shared by all instances; every catch block writes the exception here at Fatal
        /// level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(FormController));
        /// <summary>
        /// Injected services: the user service supplies the creator on save, and the observation
        /// type repository serves both validation and the read responses.
        /// </summary>
        private readonly IUserService _userService;
        private readonly IFormRepository _formRepository;
        private readonly IObservationTypeRepository _observationTypeRepository;
        private readonly IObservationRepository _observationRepository;

        public FormController(IUserService userService, IFormRepository formRepository, IObservationTypeRepository observationTypeRepository,
            IObservationRepository observationRepository)
        {
            _userService = userService;
            _formRepository = formRepository;
            _observationTypeRepository = observationTypeRepository;
            _observationRepository = observationRepository;
        }

        [HttpPost]
        [global::Helpers.Authorize("Quản lý mẫu báo cáo / mẫu in")]
        public ActionResult AddForm([FromBody] FormRequest request)
        {
            // Chooses between Update and Add at the end; it becomes true only after an existing
            // form has been loaded.
            bool isEditMode = false;

            try
            {
                MForm form;
                string id = "";

                // Three cases: an empty Id creates a new form, a well-formed ObjectId edits a
                // stored one, and anything else is rejected before any repository call.
                if (string.IsNullOrEmpty(request.Id))
                {
                    form = new MForm();
                    id = form.GenerateId();
                }
                else if (Utilities.ValidationObject.ValidObjectId(request.Id))
                {
                    id = request.Id;

                    // A null result or a form whose Id equals the empty-ObjectId constant both
                    // count as missing, so the edit is refused rather than turned into a create.
                    form = _formRepository.GetById(id);
                    if (form == null || form.Id == Constants.OBJECT_ID_EMPTY)
                    {
                        return Ok(new Result("Invalid Id"));
                    }

                    isEditMode = true;

                }
                else
                {
                    return Ok(new Result("Invalid Id"));
                }

                // Runs before the name check; a request whose observation type ids do not all
                // resolve is rejected without touching the form.
                var isValidObserType = ValidObservationTypes(request.otIds);
                if (!isValidObserType)
                {
                    return Ok(new Result("Danh sách observation type k hợp lệ"));
                }

                // The original request.Id and the mode are passed so that, when editing, the
                // form's own current name is not reported as a clash.
                if (_formRepository.IsExistedName(request.Name, request.FormType, request.Id, isEditMode))
                {
                    return Ok(new Result("Tên mẫu in đã tồn tại"));
                }


                // For a new form this is the id generated above; for an edit it is the id already
                // stored.
                form.Id = id;
                // Creator id and name come from the current online user on every save, so an edit
                // also sets them.
                form.CreatorId = _userService.GetUserIdOnline();
                form.CreatorName = _userService.GetUsernameOnline();
                form.Priority = request.Priority;
                form.SpecimensType = request.SpecimensType;
                form.Name = request.Name;
                form.Panels = request.Panels;
                form.Elements = request.Elements;
                // A null Name throws at Trim, and that exception is reported through the catch
                // block below.
                form.UnsignName = Utilities.Utilities.ConvertToUnSign(request.Name.Trim());
                form.Pages = new List<Models.Request.PageForm>();
                form.Pages = request.Pages;
                form.otIds = request.otIds;
                form.FormType = request.FormType;
                // The repository's returned form, not the locally built one, is what goes back to
                // the caller.
                if (isEditMode)
                    form = _formRepository.Update(form.Id, form);
                else
                    form = _formRepository.Add(form);
                return Ok(new Result(true, form));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }


        [HttpGet("{id}")]
        [global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public async Task<IActionResult> GetById(string id)
        {
            try
            {
                // When no form matches, the response is still a Result with success true and null
                // data, not a not-found message.
                var form = _formRepository.GetById(id);

                if (form != null)
                {
                    var response = new FormDetailReponse(form);
                    // Observation types are looked up only when the form lists at least one id;
                    // otherwise the response carries none.
                    if (form.otIds != null && form.otIds.Count > 0)
                    {
                        var observationTypes = _observationTypeRepository.GetByIds(form.otIds);
                        response.observationTypes = observationTypes;
                    }
                    return Ok(new Result(true, response));
                }
                else
                    return Ok(new Result(true, form));



            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        [HttpGet("Data/{id}")]
        [global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public async Task<IActionResult> GetDataById(string id)
        {
            try
            {
                // Same lookup and response shape as GetById, served on the Data/{id} route.
                var form = _formRepository.GetById(id);

                if (form != null)
                {
                    var response = new FormDetailReponse(form);
                    if (form.otIds != null && form.otIds.Count > 0)
                    {
                        var observationTypes = _observationTypeRepository.GetByIds(form.otIds);
                        response.observationTypes = observationTypes;
                    }
                    return Ok(new Result(true, response));
                }
                else
                    return Ok(new Result(true, form));



            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("Search")]
        [global::Helpers.Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public async Task<IActionResult> GetListForm([FromBody] GetListFormRequest request)
        {
            try
            {
                int totalCounts = 0;
                // Search fills totalCounts through the ref parameter, so the total can exceed the
                // number of items in this page.
                var listResult = _formRepository.Search(request, ref totalCounts);
                var response = new List<FormResponse>();
                foreach (var item in listResult)
                {

                    response.Add(new FormResponse(item));
                }

                // For example, 3 returned forms out of 25 matches yield a PageResponse of 25 with
                // three FormResponse items.
                return Ok(new Result(true, new PageResponse(totalCounts, response)));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpDelete("{id}")]
        [global::Helpers.Authorize("Quản lý mẫu báo cáo / mẫu in")]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                var form = _formRepository.GetById(id);
                // A missing id returns the common not-found message; removal itself is left
                // entirely to the repository's Delete.
                if (form == null)
                {
                    return Ok(new Result(Utilities.ErrorConstants.CommonMessage.NOT_FOUND));
                }

                _formRepository.Delete(form);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.EXCEPTION));
            }
        }


        /// <summary>
        /// Treats a null or empty list as valid, since a form may have no observation types.
        /// </summary>
        private bool ValidObservationTypes(List<string> otIds)
        {
            if (otIds == null || otIds.Count == 0)
                return true;

            var otList = _observationTypeRepository.GetByIds(otIds);
            // Passes only if the repository found as many records as ids were given: ["a","b"]
            // with both stored gives 2 == 2, with one missing gives 1 != 2. Repeated ids are
            // counted as given, so their outcome depends on what GetByIds returns for them.
            if (otList.Count == otIds.Count)
                return true;
            return false;
        }

    }

}
