/*
 * Hands out random codes not yet stored and records codes the client sends back, returning the
 * stored record's id. GetCode asks GenCode repeatedly until it yields a code absent from the
 * repository. SaveCode stores a code only when it is not already present.
 */
using Helpers;
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.Request;
using Repository.IRepository;
using System;
using static Utilities.ErrorConstants;

namespace DPSApi.Controllers
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class UploadToolCodeController : ControllerBase
    {
        #region::: CONSTRUCTOR :::::
        private IUploadToolCodeRepository _uploadToolCodeRepository;
        private readonly ILog log = LogManager.GetLogger(typeof(UploadToolCodeController));
        public UploadToolCodeController(IUploadToolCodeRepository uploadToolCodeRepository)
        {
            _uploadToolCodeRepository = uploadToolCodeRepository;
        }
        #endregion

        [HttpGet]
        public ActionResult GetCode()
        {
            // GenCode returns null when the drawn code collides with a stored one, so the loop
            // keeps drawing until a free code appears. The code is not saved here; a later
            // SaveCode stores it.
            string code = "";
            while (string.IsNullOrEmpty(code))
            {
                code = GenCode();

            }
            return Ok(new Result(true, code));
        }

        [HttpPost]
        public ActionResult SaveCode([FromBody] UploadToolCodeRequest request)
        {
            // This class lacks [ApiController], so invalid models are not rejected automatically.
            // The check is made here and the ModelState errors are returned inside the Result.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                // Saving is idempotent: a code that is already stored returns its existing id
                // instead of adding a second record.
                var exist = _uploadToolCodeRepository.GetExist("Code", request.Code);
                if (exist != null)
                {
                    return Ok(new Result(true, exist.Id));
                }

                UploadToolCode uploadToolCode = new UploadToolCode();
                uploadToolCode.Code = request.Code;
                uploadToolCode = _uploadToolCodeRepository.Add(uploadToolCode);
                return Ok(new Result(true, uploadToolCode.Id));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }

        }

        /// <summary>
        /// Draws one random code and returns it, or returns null if the repository already holds
        /// it.
        /// </summary>
        private string GenCode()
        {
            string code = Utilities.Utilities.GenRandomCode();
            UploadToolCode existCode = _uploadToolCodeRepository.GetExist("Code", code);
            if (existCode != null)
            {
                return null;
            }
            return code;
        }
    }
}
