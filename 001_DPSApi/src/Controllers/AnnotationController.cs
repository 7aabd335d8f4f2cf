/*
 * Exposes HTTP endpoints for slide annotations: reading them by case study, slide, viewport
 * boundary or share token, saving them singly or as a slide's whole set, importing and exporting
 * ASAP-style XML polygons, and running a labeling-review workflow across slides and case studies.
 * Each action takes ids from the route, body or query and calls the injected repositories. Apart
 * from Export, it wraps the outcome in a Result returned with HTTP 200, even when that Result
 * carries an error message. Save, UpdateBySlide and Delete record each change through
 * _logService.Save under the owning case study id, so they load the slide first. The labeling
 * actions read the first system config row through CheckEnableLabeling before anything else, and
 * its LabelingMode doubles as the number of users whose approvals are required.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using DPSApi.Helper;
using Helpers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Models;
using Models.Request;
using Newtonsoft.Json;
using Repository;
using Repository.IRepository;
using log4net;
using static Utilities.Constants;
using Utilities;

namespace DPSApi.Controllers
{
    /// <summary>
    /// The route template resolves to api/Annotation, and each action's Route is appended to it.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [Produces("application/json")]
    public class AnnotationController : ControllerBase
    {
        /// <summary>
        /// One logger is shared by all instances; every catch block writes the exception at Fatal
        /// level before returning the generic exception message.
        /// </summary>
        private readonly static ILog _log = LogManager.GetLogger(typeof(AnnotationController));
        private readonly IAnnotationRepository _annotationRepository;
        private readonly ISlideRepository _slideRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly ILabelRepository _labelRepository;
        private readonly ISlideLabelRepository _slideLabelRepository;
        private readonly ISystemConfigRepository _systemConfigRepository;
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly ISharedCasestudyRepository sharedCasestudyRepository;
        private readonly IUserService _userService;
        private readonly IWebHostEnvironment _webHostEnvironment;
        private readonly ILogService _logService;
        private IOptions<AppSettings> _setting;

        /// <summary>
        /// Every dependency arrives through dependency injection, and the constructor only stores
        /// them.
        /// </summary>
        public AnnotationController(IAnnotationRepository annotationRepository,
            IHttpContextAccessor httpContextAccessor,
            ISharedCasestudyRepository sharedCasestudyRepository,
            ISystemConfigRepository systemConfigRepository,
            IOptions<AppSettings> setting,
            ISlideLabelRepository slideLabelRepository,
            ISlideRepository slideRepository,
            IUserService userService,
            ICaseStudyRepository caseStudyRepository,
            ILabelRepository labelRepository,
            IWebHostEnvironment webHostEnvironment, 
            ILogService logService)
        {
            _annotationRepository = annotationRepository;
            this.httpContextAccessor = httpContextAccessor;
            this.sharedCasestudyRepository = sharedCasestudyRepository;
            _setting = setting;
            _slideRepository = slideRepository;
            _systemConfigRepository = systemConfigRepository;
            _userService = userService;
            _caseStudyRepository = caseStudyRepository;
            _labelRepository = labelRepository;
            _slideLabelRepository = slideLabelRepository;
            _webHostEnvironment = webHostEnvironment;
            _logService = logService;
        }

        [HttpGet]
        [Route("Casestudy/{id}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetByCaseStudy(string id)
        {
            // The id is passed straight to the repository without validation or an existence
            // check.
            var result = _annotationRepository.GetByCaseStudy(id);
            return Ok(new Result(true, result));
        }

        [HttpGet]
        [Route("Slide/{id}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetBySlide(string id, string keyword)
        {
            // keyword binds from the query string, so it is null when absent, and is handed to the
            // repository as the filter.
            var result = _annotationRepository.GetBySlide(id, keyword);
            return Ok(new Result(true, result));
        }

        [HttpPost]
        [Route("SlideAndBoundary/{id}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetSlideAndBoundary(string id, [FromBody] AnnotationBoundaryRequest request)
        {
            // The body supplies the boundary that the repository filters the slide's annotations
            // by.
            List<AnnotationInfo> result = _annotationRepository.GetBySlideAndBoundary(id, request);

            return Ok(new Result(true, result));
        }

        /// <summary>
        /// No Authorize attribute applies here, so access rests on the token. Three checks run in
        /// order: the token must resolve, the slide must belong to the shared case study, and the
        /// link must still be valid. The null-conditional makes a missing slide compare as null and
        /// fail the second check. An expired link gets its own message, and every other failure
        /// gets the case-not-found message.
        /// </summary>
        [HttpPost]
        [Route("SlideAndBoundaryByToken/{token}/{slideId}")]
        public ActionResult SlideAndBoundaryByToken(string token, string slideId, [FromBody] AnnotationBoundaryRequest request)
        {
            SharedCasestudy sharedCasestudy = sharedCasestudyRepository.GetByToken(token);
            if (sharedCasestudy != null && _slideRepository.GetById(slideId)?.CaseStudyId == sharedCasestudy.CasestudyId)
            {
                // Validity is checked by the shared record's Id, not by the token string.
                bool isValid = sharedCasestudyRepository.CheckValidSharedLink(sharedCasestudy.Id);

                if (isValid)
                {
                    List<AnnotationInfo> result = _annotationRepository.GetBySlideAndBoundary(slideId, request);

                    return Ok(new Result(true, result));
                }
                else
                {
                    return Ok(new Result("Link chia sẻ đã hết hiệu lực"));
                }
            }
            else
            {
                return Ok(new Result("Không tồn tại ca khám"));
            }
        }

        /// <summary>
        /// Uses the same token gating as SlideAndBoundaryByToken but builds the Result by hand.
        /// IsValid stays false and one ErrorObject is added unless every check passes. The query
        /// keys are Token and Id.
        /// </summary>
        [HttpGet]
        [Route("GetByToken")]
        public ActionResult GetByCaseStudyByToken([FromQuery(Name = "Token")] string Token, [FromQuery(Name = "Id")] string id)
        {
            var result = new Result();
            // A single ErrorObject serves both failure branches; only one of them can run, so
            // Errors holds at most one entry.
            ErrorObject error = new ErrorObject();
            result.Errors = new List<ErrorObject>();
            bool IsValid = false;

            var shareCaseStudy = sharedCasestudyRepository.GetByToken(Token);

            // The && operators short-circuit, so a malformed id fails ValidObjectId and never
            // reaches GetById.
            if (shareCaseStudy != null && ValidationObject.ValidObjectId(id) && _slideRepository.GetById(id)?.CaseStudyId == shareCaseStudy.CasestudyId)
            {
                bool isValid = sharedCasestudyRepository.CheckValidSharedLink(shareCaseStudy.Id);
                if (isValid)
                {
                    var annotations = _annotationRepository.GetBySlide(id);
                    IsValid = true;
                    result.JsonData = annotations;
                }
                else
                {
                    error.ErrorMessage = "Link chia sẻ đã hết hiệu lực";
                    result.Errors.Add(error);
                }
            }
            else
            {
                error.ErrorMessage = "Không tồn tại ca khám";
                result.Errors.Add(error);
            }
            result.IsValid = IsValid;
            return Ok(result);
        }

        /// <summary>
        /// Treats the request as the complete annotation set for one slide. listAnnotation is a
        /// JSON string of StringAnnotation objects, each converted with ToAnnotation and matched by
        /// UUID against what is stored.
        /// </summary>
        [HttpPost]
        [Route("UpdateBySlide")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult UpdateBySlide([FromBody] RequestAnnotation request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var userId = _userService.GetUserIdOnline();
                // listAnnotation is JSON text carried inside the body; a deserialization failure
                // lands in the catch block.
                var lstAnnofromClient = JsonConvert.DeserializeObject<List<StringAnnotation>>(request.listAnnotation);
                var lstAnno = new List<Annotation>();
                foreach (var anno in lstAnnofromClient)
                {
                    lstAnno.Add(anno.ToAnnotation());
                }
                var slide = _slideRepository.GetById(request.slideId);
                // The slide is loaded here only to obtain the case study id for the log entry.
                var caseStudyId = slide.CaseStudyId.ToString();

                // The stored list is read once, before any add or update, so the delete pass below
                // compares against the slide's state before this request.
                var lstExist = _annotationRepository.GetBySlide(request.slideId);

                foreach (var annotation in lstAnno)
                {
                    // Unmatched annotations get the current user as owner and are added. Matched
                    // ones take the stored Id, so Update overwrites that record; their UserId is
                    // left as converted from the client object.
                    var exist = lstExist.Where(s => s.UUID == annotation.UUID).FirstOrDefault();
                    if (exist == null)
                    {
                        annotation.UserId = userId;
                        _annotationRepository.Add(annotation);
                    }
                    else
                    {
                        annotation.Id = exist.Id;
                        var upDated = _annotationRepository.Update(annotation.Id, annotation);
                    }
                }

                // Any stored annotation whose UUID is absent from the incoming list is deleted, so
                // an empty list deletes every annotation on the slide. Example: stored A and B
                // with incoming B and C means C is added, B updated and A deleted.
                foreach (var anno in lstExist)
                {
                    if (lstAnno.Where(s => s.UUID.Equals(anno.UUID)).FirstOrDefault() == null)
                    {
                        _annotationRepository.Delete(anno);
                    }
                }
                // The raw JSON from the request is stored as the log payload.
                _logService.Save(caseStudyId, LogType.UpdateAnnotation, "Cập nhật annotation", request.slideId, request.listAnnotation);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// This shares its C# name with the list action but has the distinct route Save. It upserts
        /// a single annotation by UUID and returns the saved object.
        /// </summary>
        [HttpPost]
        [Route("Save")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult UpdateBySlide([FromBody] StringAnnotation request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var userId = _userService.GetUserIdOnline();
                var annotationToSave = request.ToAnnotation();

                var lstExist = _annotationRepository.GetBySlide(request.SlideId);
                bool isExist = false;

                var slide = _slideRepository.GetById(request.SlideId);
                var caseStudyId = slide.CaseStudyId.ToString();


                // This is a linear scan over the slide's annotations. The first UUID match is
                // updated and logged as UpdateAnnotation, and break stops the search.
                foreach (var annotation in lstExist)
                {
                    if (annotation.UUID == request.UUID)
                    {
                        annotationToSave.Id = annotation.Id;

                        var upDated = _annotationRepository.Update(annotationToSave.Id, annotationToSave);
                        
                        _logService.Save(caseStudyId, LogType.UpdateAnnotation, "Cập nhật annotation", request.SlideId, annotationToSave.Id);


                        isExist = true;
                        break;
                    }
                }

                // With no match, the annotation is added under the current user and logged as
                // CreateAnnotation, using whatever Id it holds after Add.
                if (isExist == false)
                {
                    annotationToSave.UserId = userId;
                    _annotationRepository.Add(annotationToSave);

                    _logService.Save(caseStudyId, LogType.CreateAnnotation, "Tạo annotation", request.SlideId, annotationToSave.Id);

                }

                return Ok(new Result(true, annotationToSave));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Imports an XML file laid out as ASAP_Annotations/Annotations/Annotation, each holding
        /// Coordinates/Coordinate elements with X and Y attributes. Every Annotation element
        /// becomes a Type "4" annotation with a fresh GUID as UUID. The response carries the number
        /// of Annotation elements.
        /// </summary>
        [HttpPost]
        [Route("Upload")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Upload([FromForm] UploadAnnotationRequest uploadRequest)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                var slide = _slideRepository.GetById(uploadRequest.SlideId);
                if (slide == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                // Width is required because the scale below divides by it.
                if (slide.Width == null)
                {
                    return Ok(new Result("Slide không hợp lệ"));
                }

                Stream stream = uploadRequest.FormFile.OpenReadStream();

                XmlDocument xmldoc = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities
                // referenced by the uploaded file.
                xmldoc.XmlResolver = null;

                xmldoc.Load(stream);

                // SelectSingleNode with a bare name matches a child element. If that element is
                // missing, the result is null and the next call throws into the catch block.
                XmlNode annotations = xmldoc.SelectSingleNode("ASAP_Annotations");
                XmlNode annos = annotations.SelectSingleNode("Annotations");
                XmlNodeList annoslist = annos.SelectNodes("Annotation");

                // Maps slide pixel coordinates onto a width of 1000 units. Example: Width 40000
                // gives scale 0.025, so X=20000 becomes 500 and Y=8000 becomes 200. Y uses the
                // same width-based scale, which keeps the aspect ratio.
                double scale = 1000d / slide.Width.Value;

                foreach (var objAnno in annoslist)
                {
                    // These are sentinels, so the first point replaces all four bounds. An
                    // Annotation element with no Coordinate children keeps the sentinels as its
                    // stored bounds.
                    double minX = float.MaxValue;
                    double minY = float.MaxValue;
                    double maxX = float.MinValue;
                    double maxY = float.MinValue;

                    XmlNode annoitem = objAnno as XmlNode;
                    // Type "4" is the value Export filters on, so imported polygons can be
                    // exported again.
                    Annotation annotation = new Annotation
                    {
                        Type = "4",
                        UUID = Guid.NewGuid().ToString(),
                        Label = annoitem.Attributes["Name"].Value ?? "",
                        Fill = annoitem.Attributes["Color"].Value ?? "#cccccc40",
                        Points = new List<Point>(),
                        OriginX = "top",
                        OriginY = "left",
                        SlideId = slide.Id,
                    };
                    XmlNode coordinates = annoitem.SelectSingleNode("Coordinates");
                    XmlNodeList coordinateslst = coordinates.SelectNodes("Coordinate");
                    foreach (var pointObj in coordinateslst)
                    {
                        // InvariantCulture makes "12.5" parse with a dot regardless of the
                        // server's culture settings.
                        double x = double.Parse((pointObj as XmlNode).Attributes["X"].Value, CultureInfo.InvariantCulture) * scale;
                        double y = double.Parse((pointObj as XmlNode).Attributes["Y"].Value, CultureInfo.InvariantCulture) * scale;

                        if (x > maxX)
                        {
                            maxX = x;
                        }
                        if (y > maxY)
                        {
                            maxY = y;
                        }
                        if (x < minX)
                        {
                            minX = x;
                        }
                        if (y < minY)
                        {
                            minY = y;
                        }

                        annotation.Points.Add(new Point(x,y));
                    }

                    // The stored bounding box is in the scaled units, not the original slide
                    // pixels.
                    annotation.MaxX = maxX;
                    annotation.MaxY = maxY;
                    annotation.MinX = minX;
                    annotation.MinY = minY;

                    _annotationRepository.Add(annotation);
                }


                // Count is the number of Annotation elements; when no exception occurs, it equals
                // the number of Add calls.
                return Ok(new Result(true, annoslist.Count));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Admin maintenance: fills MinX, MinY, MaxX and MaxY for the annotations the repository
        /// reports as having null bounds, using their stored points without rescaling. Annotations
        /// with no points are skipped and keep their bounds as they were.
        /// </summary>
        [HttpGet]
        [Route("MigrateNullBound")]
        [Authorize("admin")]
        public ActionResult MigrateNullBound()
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                List<Annotation> lstAnnotation = _annotationRepository.GetNullBound();

                // Each annotation is updated on its own, so an exception midway leaves the earlier
                // ones already updated.
                foreach (var anno in lstAnnotation)
                {
                    if (anno.Points != null && anno.Points.Count > 0)
                    {
                        double minX = float.MaxValue;
                        double minY = float.MaxValue;
                        double maxX = float.MinValue;
                        double maxY = float.MinValue;

                        foreach (var point in anno.Points)
                        {
                            double x = point.X;
                            double y = point.Y;

                            if (x > maxX)
                            {
                                maxX = x;
                            }
                            if (y > maxY)
                            {
                                maxY = y;
                            }
                            if (x < minX)
                            {
                                minX = x;
                            }
                            if (y < minY)
                            {
                                minY = y;
                            }
                        }
                        
                        anno.MaxX = maxX;
                        anno.MaxY = maxY;
                        anno.MinX = minX;
                        anno.MinY = minY;

                        _annotationRepository.Update(anno.Id, anno);
                    }
                }

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }


        /// <summary>
        /// This action and the two below delegate all their work to the repository's MigrateMaxY
        /// methods and only report success or the logged exception.
        /// </summary>
        [HttpGet]
        [Route("MigrateMaxY")]
        [Authorize("admin")]
        public ActionResult MigrateMaxY()
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                _annotationRepository.MigrateMaxY();
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        [HttpGet]
        [Route("MigrateMaxYBySlideId")]
        [Authorize("admin")]
        public ActionResult MigrateMaxYBySlideId(string slideId)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                
                // slideId binds from the query string and is passed through as given.
                _annotationRepository.MigrateMaxYBySlideId(slideId);
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// start and end bind from the query string; an absent value leaves the int at 0.
        /// </summary>
        [HttpGet]
        [Route("MigrateMaxYRange")]
        [Authorize("admin")]
        public ActionResult MigrateMaxYRange(int start, int end)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {

                _annotationRepository.MigrateMaxYRange(start, end);
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }


        /// <summary>
        /// Marks the current user as having labeled every slide of case study id. It creates one
        /// Pending SlideLabel per slide, advances the case study's LabelStatus and records the
        /// user. A second call by the same user is rejected.
        /// </summary>
        [HttpGet]
        [Route("Labeled/{id}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Labeled(string id)
        {
            try
            {

                // This initial value is always overwritten through the out parameter.
                LabelingMode labelingMode = LabelingMode.OneUser;
                bool enableLabeling = CheckEnableLabeling(out labelingMode);

                if (enableLabeling == false)
                {
                    return Ok(new Result("Chức năng gán nhãn không được hỗ trợ"));
                }


                var userId = _userService.GetUserIdOnline();
                var cs = _caseStudyRepository.GetById(id);
                if (cs == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }

                // Guards against duplicates: a user already listed in LabeledUsers gets a message
                // and no new SlideLabel rows.
                if (cs.LabeledUsers.Contains(userId))
                {
                    return Ok(new Result("Bạn đã gán nhãn cho ca khám này"));
                }
                var slides = _slideRepository.GetByCaseStudyID(id);
                foreach(var slide in slides)
                {
                    SlideLabel slideLabel = new SlideLabel();
                    slideLabel.SlideId = slide.Id;
                    slideLabel.UserId = userId;
                    slideLabel.Approved = LabelSlideStatus.Pending; // Yêu cầu duyệt

                    _slideLabelRepository.Add(slideLabel);
                }

                // The status moves one step forward, capped by the labeling mode; see
                // UpdateCaseStudyNextStatus.
                cs.LabelStatus = UpdateCaseStudyNextStatus(cs.LabelStatus, labelingMode);
                cs.LabeledUsers.Add(userId);
                _caseStudyRepository.Update(id, cs);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Approves one user's label on one slide. Once that user's labels are approved on every
        /// slide of the case study, each slide and then the case study are checked against the
        /// mode's required count.
        /// </summary>
        [HttpGet]
        [Route("Approve/{slideId}/{userId}")]
        [Authorize("Review gán nhãn")]
        public ActionResult Approve(string slideId, string userId)
        {
            try
            {

                LabelingMode labelingMode = LabelingMode.OneUser;
                bool enableLabeling = CheckEnableLabeling(out labelingMode);

                if (enableLabeling == false)
                {
                    return Ok(new Result("Chức năng gán nhãn không được hỗ trợ"));
                }


                var slide = _slideRepository.GetById(slideId);
                if (slide == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                var slideLabel = _slideLabelRepository.GetBySlideAndUserId(slideId, userId);
                if (slideLabel == null)
                {
                    return Ok(new Result("Ảnh chưa được người dùng gán nhãn"));
                }
                // An already approved label returns a message and skips the re-evaluation below.
                if(slideLabel.Approved == LabelSlideStatus.Approved)
                {
                    return Ok(new Result("Nhãn đã được duyệt"));
                }
                slideLabel.Approved = LabelSlideStatus.Approved;
                _slideLabelRepository.Update(slideLabel.Id, slideLabel);

                var lstSlides = _slideRepository.GetByCaseStudyID(slide.CaseStudyId);
                var lstSlideIds = lstSlides.Select(t => t.Id).ToList();
                var lstSlideLabels = _slideLabelRepository.GetBySlideIdsAndUserId(lstSlideIds, userId);

                var lstStatus = lstSlideLabels.Where(t => t.Approved == LabelSlideStatus.Approved).ToList();
                // Compares this user's approved labels with the slide count. Example: with 3
                // slides and 2 approvals the block is skipped; the third approval makes 3 >= 3.
                if (lstStatus.Count() >= lstSlideIds.Count())
                {
                    foreach (var labeledSlide in lstSlides)
                    {
                        // Counts approved labels from all users on each slide. The slide becomes
                        // Approved once that count reaches (int)labelingMode; for example, with a
                        // mode value of 2, one user's approval is not enough.
                        var lstLabeledSlideLabels = _slideLabelRepository.GetBySlideId(labeledSlide.Id).Where(t => t.Approved == LabelSlideStatus.Approved);
                        if (lstLabeledSlideLabels.Count() >= (int)labelingMode)
                        {
                            labeledSlide.LabelStatus = LabelStatus.Approved;
                            _slideRepository.Update(labeledSlide.Id, labeledSlide);
                        }
                    }

                    var cs = _caseStudyRepository.GetById(slide.CaseStudyId);
                    // The list is created on first use, and the Contains check keeps each user
                    // once, so repeated approvals do not inflate the count.
                    if (cs.LabeledApproveUsers == null)
                    {
                        cs.LabeledApproveUsers = new List<string>();
                    }
                    
                    if (!cs.LabeledApproveUsers.Contains(userId))
                    {
                        cs.LabeledApproveUsers.Add(userId);
                    }
                    // The case study is approved once the number of distinct approving users
                    // reaches the mode count.
                    if (cs.LabeledApproveUsers.Count() >= (int)labelingMode) {
                        cs.LabelStatus = LabelStatus.Approved;
                    }
                    _caseStudyRepository.Update(cs.Id, cs);
                }

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Sets this user's label on this slide to Declined, whatever its previous status. Only
        /// that SlideLabel record changes; slide and case study status and LabeledApproveUsers are
        /// left as they are.
        /// </summary>
        [HttpGet]
        [Route("UnApprove/{slideId}/{userId}")]
        [Authorize("Review gán nhãn")]
        public ActionResult UnApprove(string slideId, string userId)
        {
            try
            {

                LabelingMode labelingMode = LabelingMode.OneUser;
                bool enableLabeling = CheckEnableLabeling(out labelingMode);

                if (enableLabeling == false)
                {
                    return Ok(new Result("Chức năng gán nhãn không được hỗ trợ"));
                }


                var slide = _slideRepository.GetById(slideId);
                if (slide == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }
                var slideLabel = _slideLabelRepository.GetBySlideAndUserId(slideId, userId);
                if (slideLabel == null)
                {
                    return Ok(new Result("Ảnh chưa được người dùng gán nhãn"));
                }

                slideLabel.Approved = LabelSlideStatus.Declined;
                _slideLabelRepository.Update(slideLabel.Id, slideLabel);
              
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Handles DELETE api/Annotation/{id}. The slide is loaded only to find the case study id
        /// for the log entry.
        /// </summary>
        [HttpDelete("{id}")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Delete(string id)
        {
            try
            {
                var annotation = _annotationRepository.GetById(id);

                if (annotation == null)
                {
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                }



                var slideId = annotation.SlideId;
                var slide = _slideRepository.GetById(slideId);
                var caseStudyId = slide.CaseStudyId.ToString();

                var result = _annotationRepository.Delete(annotation);

                _logService.Save(caseStudyId, LogType.DeleteAnnotation, "Xóa annotation", annotation.SlideId, id);
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                _log.Fatal(ex);

                return Ok(new Result(ErrorConstants.CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Writes a slide's Type "4" annotations as ASAP XML polygons with their points as stored.
        /// It saves the result to a file under the content root's Xml folder and streams that file
        /// back as a download.
        /// </summary>
        [HttpPost]
        [Route("Export")]
        [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Export([FromBody] ExportAnnotationRequest request)
        {
            var lstAnnos = _annotationRepository.GetBySlideAndType(request.SlideId, "4");

            List<XElement> lstAnnotation = new List<XElement>();

            foreach (var annoitem in lstAnnos)
            {
                List<XElement> lstPoints = new List<XElement>();
                if (annoitem.Points != null && annoitem.Points.Count > 0)
                {
                    // Order numbers the points from 0 in their stored sequence.
                    int order = 0;
                    foreach (var point in annoitem.Points)
                    {
                        XElement pointItem = new XElement("Coordinate");
                        pointItem.SetAttributeValue("Order", order);
                        pointItem.SetAttributeValue("X", point.X);
                        pointItem.SetAttributeValue("Y", point.Y);
                        // This writes a literal attribute named self-closing with the value "true"
                        // on each Coordinate element.
                        pointItem.SetAttributeValue("self-closing", "true");
                        lstPoints.Add(pointItem);
                        order++;
                    }
                }

                // An annotation without points still yields an Annotation element with an empty
                // Coordinates child.
                XElement annotation = new XElement("Annotation", new XElement("Coordinates", lstPoints));
                annotation.SetAttributeValue("Name", annoitem.Label);
                annotation.SetAttributeValue("Type", "Polygon");
                annotation.SetAttributeValue("PartOfGroup", "None");
                annotation.SetAttributeValue("Color", annoitem.Fill);

                lstAnnotation.Add(annotation);
            }
            var xdoc = new XDocument(
                    new XElement("ASAP_Annotations",
                    new XElement("Annotations", lstAnnotation)));

            // The name is the slide id followed by the Unix time, so slide "abc" at time 123 gives
            // "abc123.xml". GetFileName keeps only the last path segment if the id contains
            // separators.
            string fileName = Path.GetFileName(request.SlideId + Utilities.Utilities.UnixTimeNow().ToString() + ".xml");

            string pathBase = Path.Combine(_webHostEnvironment.ContentRootPath, "Xml");
            // The folder is created on the first export.
            if (Directory.Exists(pathBase) == false)
            {
                Directory.CreateDirectory(pathBase);
            }

            string path = Path.Combine(pathBase, fileName);
            xdoc.Save(path);

            // FileStreamResult disposes the stream after writing the response; the file itself
            // stays on disk.
            var stream = System.IO.File.OpenRead(path);

            return new FileStreamResult(stream, "application/octet-stream") { FileDownloadName = fileName };
        }

        /// <summary>
        /// Reads the first SystemConfig row; when there is none, a newly constructed SystemConfig
        /// supplies the default flag.
        /// </summary>
        private bool CheckEnableLabeling()
        {
            var lstConfig = _systemConfigRepository.GetAll();
            SystemConfig config = new SystemConfig();
            if (lstConfig != null && lstConfig.Count() > 0)
            {
                config = lstConfig.First();
            }
            return config.SupportLabelingModule;
        }

        /// <summary>
        /// Uses the same first-row-or-default lookup as above and also hands back the configured
        /// LabelingMode through the out parameter.
        /// </summary>
        private bool CheckEnableLabeling(out LabelingMode labelingMode)
        {
            var lstConfig = _systemConfigRepository.GetAll();
            SystemConfig config = new SystemConfig();
            if (lstConfig != null && lstConfig.Count() > 0)
            {
                config = lstConfig.First();
            }
            labelingMode = config.LabelingMode;

            return config.SupportLabelingModule;
        }

        /// <summary>
        /// Advances the status by one and caps it at the mode's numeric value, which relies on
        /// LabelStatus and LabelingMode sharing numbering. Example with mode 2: status 0 becomes 1
        /// because 1 &lt; 2; status 1 becomes (LabelStatus)2 because 2 &gt;= 2; later calls stay at
        /// 2.
        /// </summary>
        private LabelStatus UpdateCaseStudyNextStatus(LabelStatus labelStatus, LabelingMode labelingMode)
        {
            if ((int)(labelStatus + 1) >= (int)labelingMode)
            {
                return (LabelStatus)labelingMode;
            }
            return (labelStatus + 1);
        }
    }
}
