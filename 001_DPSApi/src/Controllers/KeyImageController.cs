/*
 * Serves key images attached to slides: lists them by slide, by case study or through a share
 * token, searches them by title and region, deletes them, and sends their image files. A key image
 * points to a slide and a slide to a case study. Delete follows that chain to also remove the
 * matching print record and to write a log entry against the case study. The image endpoints read
 * a stored path, switch backslashes to the platform separator and find the big and clean variants
 * by changing the .jpg suffix. Most actions answer HTTP 200 with a Result wrapper; the image
 * actions return JPEG bytes or a plain text message.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using ExcelDataReader;
using Models.Request;
using Repository;
using Repository.IRepository;
using DPSApi.Helper;
using Helpers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Models;
using Utilities;
using Logger = log4net.Repository.Hierarchy.Logger;

namespace DPSApi.Controllers
{
    /// <summary>
    /// There is no class-level authorization attribute. Each action declares its own, and the
    /// share-token action has none and checks the token itself.
    /// </summary>
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class KeyImageController : ControllerBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(KeyImageController));
       
        private readonly IKeyImageRepository _keyImageRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly ISlideRepository _slideRepository;
        private readonly IPrintKeyImageRepository _printKeyImageRepository;
        private readonly ILogRepository logRepository;
        private readonly ISharedCasestudyRepository sharedCasestudyRepository;
        private readonly string imageErrorPath;
        private IOptions<AppSettings> _setting;
        private readonly IUserService _userService;
        private readonly ILogService _logService;
       
        private readonly IWebHostEnvironment _webHostEnvironment;

        /// <summary>
        /// Only stores the injected services; ILogRepository is kept under the name logRepository,
        /// and ISharedCasestudyRepository under sharedCasestudyRepository.
        /// </summary>
        public KeyImageController(IKeyImageRepository _keyImageRepository, ISharedCasestudyRepository sharedCasestudyRepository,
            ISlideRepository _slideRepository, ILogRepository _logRepository, IOptions<AppSettings> _setting, IUserService userService, ILogService logService,
            ICaseStudyRepository caseStudyRepository, IPrintKeyImageRepository printKeyImageRepository, IWebHostEnvironment webHostEnvironment)
        {
            
            this._keyImageRepository = _keyImageRepository;
            this._slideRepository = _slideRepository;
            this.logRepository = _logRepository;
            this.sharedCasestudyRepository = sharedCasestudyRepository;
            this._setting = _setting;
            _userService = userService;
            _logService = logService;
            _webHostEnvironment = webHostEnvironment;
            _caseStudyRepository = caseStudyRepository;
            _printKeyImageRepository = printKeyImageRepository;
        }


        /// <summary>
        /// This action has no try/catch, so a repository exception is not turned into an error
        /// Result as it is in most other actions.
        /// </summary>
        [HttpGet("Slide/{slideId}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetBySlideId(string slideId)
        {
            var list = _keyImageRepository.GetBySlideId(slideId);
            return Ok(new Result(true, list));
        }
        
        /// <summary>
        /// Uses ShareAuthorize rather than Authorize. It collects the ids of every slide in the
        /// case study and fetches all their key images in one call.
        /// </summary>
        [HttpGet("Casestudy/{casestudyId}")]
        [ShareAuthorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetByCasestudyId(string casestudyId)
        {
            try
            {
                var lisSlide = _slideRepository.GetByCaseStudyID(casestudyId);
                var slideIds = lisSlide.Select(t => t.Id).ToList();
                var list = _keyImageRepository.GetBySlideIds(slideIds);
                return Ok(new Result(true, list));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }
        
        
        /// <summary>
        /// Gives access by share token instead of a login. The token must match a share record, and
        /// the slide's case study must equal the shared one; a missing slide yields null, which
        /// differs from any non-null case study id. CheckValidSharedLink must then accept the
        /// share. A matched token whose link is no longer valid gets its own message, and every
        /// other failure returns NOT_FOUND.
        /// </summary>
        [HttpGet("Slide/Share/{token}/{slideId}")]
        public ActionResult GetListImageByToken(string token,string slideId)
        {
            var shared = sharedCasestudyRepository.GetByToken(token);
            if(shared!=null && _slideRepository.GetById(slideId)?.CaseStudyId == shared.CasestudyId)
            {
                bool isValid = sharedCasestudyRepository.CheckValidSharedLink(shared.Id);
                if (isValid)
                {
                    var list = _keyImageRepository.GetBySlideId(slideId);
                    return Ok(new Result(true, list));
                }
                else
                {
                    return Ok(new Result("Link chia sẻ không còn hợp lệ"));
                }
              
            }
            return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
           
        }


        [HttpPost("ImageTitle")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetKeyImageByTitle(KeyImageTitleRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                // Title and the rectangle x, y, w, h are passed straight to SearchKeyImage, which
                // decides how they are matched.
                var keyimages = _keyImageRepository.SearchKeyImage(request.title, request.x, request.y, request.w, request.h);
                return Ok(new Result(true, keyimages));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Order: load the key image, its slide and the slide's case study; remove the print record
        /// for this case study and key image if there is one; delete the key image; then write the
        /// log entry. A missing key image or slide returns NOT_FOUND before anything is removed.
        /// </summary>
        [HttpDelete("{id}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Delete(string id)
        {
            try
            {
                var keyImage = _keyImageRepository.GetById(id);
                if (keyImage == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                var slide = _slideRepository.GetById(keyImage.SlideId);
                if (slide == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                var caseStudy = _caseStudyRepository.GetById(slide.CaseStudyId);

                var printKeyImage = _printKeyImageRepository.GetByCaseStudyIdAndKeyImage(slide.CaseStudyId, keyImage.Id);
                if (printKeyImage != null)
                {
                    _printKeyImageRepository.HardDelete(printKeyImage.Id);
                }
                
                _keyImageRepository.Delete(keyImage);
                 // SaveLog
                 _logService.Save(caseStudy, caseStudy.PatientId, Constants.LogType.DELETE_KEYIMAGE, "Xóa Key Image", "", id);
                return Ok(new Result(true));
            }
            catch (Exception e)
            {
                log.Fatal(e);
                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }


        [HttpGet("Image/{keyImageId}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public IActionResult GetImage(string keyImageId)
        {
            // Only an id that passes ValidObjectId is looked up. An invalid id or a missing file
            // falls through to the error image, and if that file is missing too, to a text
            // response.
            if (Utilities.ValidationObject.ValidObjectId(keyImageId))
            {
                var path = _keyImageRepository.GetImage(keyImageId);
                // Stored paths use backslashes, so they are converted; for example, images\k1.jpg
                // becomes images/k1.jpg where the separator is '/'.
                string imagePath = path.Replace('\\', Path.DirectorySeparatorChar);
                if (System.IO.File.Exists(imagePath))
                {
                    byte[] b = System.IO.File.ReadAllBytes(imagePath);
                    return File(b, "image/jpeg");
                }
            }

            if (System.IO.File.Exists(imageErrorPath))
            {
                byte[] b = System.IO.File.ReadAllBytes(imageErrorPath);
                return File(b, "image/jpeg");
            }

            return Content("No action is defined for this type value");
        }
        
        
        /// <summary>
        /// The absolute route gives the same /api/KeyImage prefix as the controller route.
        /// String.Replace changes every ".jpg" in the path, so slides/k1.jpg becomes
        /// slides/k1_big.jpg, and a ".jpg" elsewhere in the path is rewritten as well.
        /// </summary>
        [HttpGet("/api/KeyImage/BigImage/{keyImageId}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public IActionResult GetBigImage(string keyImageId)
        {
            if (Utilities.ValidationObject.ValidObjectId(keyImageId))
            {
                var path = _keyImageRepository.GetImage(keyImageId);
                string imagePath = path.Replace('\\', Path.DirectorySeparatorChar);
                imagePath = imagePath.Replace(".jpg", "_big.jpg");
                if (System.IO.File.Exists(imagePath))
                {
                    byte[] b = System.IO.File.ReadAllBytes(imagePath);
                    return File(b, "image/jpeg");
                }
            }

            if (System.IO.File.Exists(imageErrorPath))
            {
                byte[] b = System.IO.File.ReadAllBytes(imageErrorPath);
                return File(b, "image/jpeg");
            }

            return Content("No action is defined for this type value");
        }
        
        /// <summary>
        /// Same lookup with the _clean2x.jpg suffix, but here the error-image fallback sits inside
        /// the id check. An id that fails ValidObjectId therefore gets the text message directly,
        /// with no error image.
        /// </summary>
        [HttpGet("/api/KeyImage/CleanImage/{keyImageId}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public IActionResult GetCleanImage(string keyImageId)
        {
            if (Utilities.ValidationObject.ValidObjectId(keyImageId))
            {
                var path = _keyImageRepository.GetImage(keyImageId);
                string imagePath = path.Replace('\\', Path.DirectorySeparatorChar);
                imagePath = imagePath.Replace(".jpg", "_clean2x.jpg");
                if (System.IO.File.Exists(imagePath))
                {
                    byte[] b = System.IO.File.ReadAllBytes(imagePath);
                    return File(b, "image/jpeg");
                }

                if (System.IO.File.Exists(imageErrorPath))
                {
                    byte[] t = System.IO.File.ReadAllBytes(imageErrorPath);
                    return File(t, "image/jpeg");
                }
            }
            
            return Content("No action is defined for this type value");
        }
    }
}
