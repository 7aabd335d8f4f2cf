/*
 * Serves HTTP endpoints for report templates. Shared templates sit in a tree whose parents are
 * body parts or other templates, and each user also has custom templates. Most actions check
 * input, call ITemplateRepository, and answer with HTTP 200 and a Result whose IsValid flag and
 * Errors list carry success or failure. Successful shared-template writes reload the whole list
 * through GetAllTemPlate, and custom-template writes reload the caller's own list. JSON import
 * saves the upload under App_Data and writes a snapshot of current templates with BackUpDB before
 * CompareTemplate applies the file. Excel import adds one template per sheet row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using DPSApi.Helper;
using Helpers;
using log4net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Utilities;
using ErrorConstants = Utilities.ErrorConstants;
using ExcelDataReader;

namespace DPSApi.Controllers
{
    /// <summary>
    /// The Authorize attribute here applies to every action. Actions that carry their own Authorize
    /// attribute have a second, different string on top of it.
    /// </summary>
    [Produces("application/json")]
    [Route("api/[controller]")]
    [Authorize("Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
    public class TemplateController : ControllerBase
    {
        private readonly Repository.IRepository.ITemplateRepository _templateRepository;
        private readonly Repository.IRepository.IBodyPartRepository _bodyPartRepository;
        private readonly IWebHostEnvironment _webHostEnvironment;
        private readonly IUserService _userService;
        /// <summary>
        /// The log4net logger is written to only from the catch blocks of the import and backup
        /// code.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(TemplateController));

        /// <summary>
        /// The container injects these dependencies. The body part repository is consulted only
        /// when a request marks the template as a first child, whose parent is then a body part.
        /// </summary>
        public TemplateController(
            Repository.IRepository.ITemplateRepository templateRepository,
            IWebHostEnvironment webHostEnvironment,
            IUserService userService,
            Repository.IRepository.IBodyPartRepository bodyPartRepository
            )
        {
            _templateRepository = templateRepository;
            _webHostEnvironment = webHostEnvironment;
            _userService = userService;
            _bodyPartRepository = bodyPartRepository;
        }

        /// <summary>
        /// Returns what GetAllTemPlate yields, which is the same call every shared-template write
        /// uses to refresh its response.
        /// </summary>
        [HttpGet]
        public ActionResult GetAll()
        {
            var data = _templateRepository.GetAllTemPlate();
            return Ok(new Result(true, data));
        }

        /// <summary>
        /// Returns the repository's GetAll list. MigrageCode uses the same list as editable
        /// entities with Code and Id.
        /// </summary>
        [HttpGet("List")]
        public ActionResult GetAllTypeList()
        {
            var data = _templateRepository.GetAll();
            return Ok(new Result(true, data));
        }

        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpDelete("{templateId}")]
        public ActionResult DeleteTemplate(string templateId)
        {
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            if (ValidationObject.ValidObjectId(templateId))
            {
                var template = _templateRepository.GetById(templateId);
                if (template == null)
                    return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
                _templateRepository.Delete(template);
                // The full template list is reloaded after the delete so the client can redraw the
                // tree without another request.
                result.JsonData = _templateRepository.GetAllTemPlate();
                IsValid = true;
            }
            else
            {
                error.ErrorMessage = "Id không hợp lệ!!";
                result.Errors.Add(error);
            }
            result.IsValid = IsValid;
            return Ok(result);
        }

        [HttpGet("Export")]
        public ActionResult ExportAll()
        {
            var data = _templateRepository.GetAllTemPlateExport();
            var jsonResponse = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            byte[] bytes = Encoding.UTF8.GetBytes(jsonResponse);
            MemoryStream stream = new MemoryStream(bytes);
            // File takes the MemoryStream, and the result disposes it once the response body is
            // written.
            return File(stream, "application/json", "result.json");
        }

        [HttpGet("GetAllName")]
        public ActionResult GetAllName()
        {
            var data = _templateRepository.GetAllTemplateName();
            return Ok(new Result(true, data));
        }

        [HttpGet("{templateId}")]
        public ActionResult GetbyId(string templateId)
        {
            var data = _templateRepository.GetById(templateId);
            return Ok(new Result(true, data));
        }

        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPost]
        public ActionResult Add([FromBody] Models.Request.TemplateRequest request)
        {
            if (!ModelState.IsValid)
                return Ok(new Result(ModelState));
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            if (ValidationObject.ValidObjectId(request.ParentId))
            {
                // IsFirstChild decides where the parent is looked up: the body part repository
                // when true, the template repository otherwise. The cast to object lets the
                // conditional mix the two result types, so only null is checked afterwards.
                var parent = !request.IsFirstChild? _templateRepository.GetById(request.ParentId) : (object) _bodyPartRepository.GetById(request.ParentId);

                if (parent != null)
                {
                    // Add passes the empty-id constant as the second argument, while
                    // UpdateTempalte passes the edited template's own id. Here, any existing
                    // template with the same code stops the insert.
                    var checkCode = _templateRepository.GetByCode(request.Code, Constants.OBJECT_ID_EMPTY);
                    if (checkCode != null)
                        return Ok(new Result("Mã mẫu đã tồn tại"));
                    // Only a result of zero lets the insert go ahead. Any other value is reported
                    // as a duplicate name at the same level under ParentId.
                    int CheckValidName = _templateRepository.CheckValidName(request.ParentId, Constants.OBJECT_ID_EMPTY, request.TemplateName);

                    if (CheckValidName == 0)
                    {
                        Models.Template template = new Models.Template
                        {
                            Consultation = request.Consultation,
                            Diagnose = request.Diagnose,
                            Discuss = request.Discuss,
                            IsDeleted = false,
                            Code = request.Code,
                            MicrobodyDescribe = request.MicrobodyDescribe,
                            ParentId = request.ParentId,
                            Recommendation = request.Recommendation,
                            TemplateName = request.TemplateName,
                        };
                        // The value returned by Add is not inspected. Success is assumed once the
                        // call returns without throwing.
                        var insert = _templateRepository.Add(template);
                        IsValid = true;
                        result.JsonData = _templateRepository.GetAllTemPlate();
                    }
                    else
                    {
                        error.ErrorMessage = "Tên báo cáo đã bị trùng ở cấp hiện tại!!!";
                        result.Errors.Add(error);
                    }
                }
                else
                {
                    error.ErrorMessage = "Báo cáo không tồn tại!!!";
                    result.Errors.Add(error);
                }
            }
            else
            {
                error.ErrorMessage = "Tham số không hợp lệ !!!";
                result.Errors.Add(error);
            }
            result.IsValid = IsValid;
            return Ok(result);
        }
        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPut("{templateId}")]
        public ActionResult UpdateTempalte([FromBody] Models.Request.TemplateRequest request,string templateId)
        {
            if (!ModelState.IsValid)
                return Ok(new Result(ModelState));
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            var parent = !request.IsFirstChild
                ? _templateRepository.GetById(request.ParentId)
                : (object)_bodyPartRepository.GetById(request.ParentId);
            var template = _templateRepository.GetById(templateId);
            if (parent != null && template != null)
            {
                // Passing templateId as the second argument lets a template keep its own code. For
                // example, saving a template unchanged does not report its code as taken.
                var checkCode = _templateRepository.GetByCode(request.Code, templateId);
                if (checkCode != null)
                    return Ok(new Result("Mã mẫu đã tồn tại"));
                int CheckValidName = _templateRepository.CheckValidName(request.ParentId, templateId, request.TemplateName);

                if (CheckValidName == 0)
                {
                    
                    template.Consultation = request.Consultation;
                    template.Diagnose = request.Diagnose;
                    template.Discuss = request.Discuss;
                    template.Code = request.Code;
                    template.MicrobodyDescribe = request.MicrobodyDescribe;
                    template.ParentId = request.ParentId;
                    template.Recommendation = request.Recommendation;
                    template.TemplateName = request.TemplateName;
                    
                    // The tracked entity is overwritten field by field and then saved under its
                    // existing Id. Fields not listed here, such as IsDeleted, keep their stored
                    // values.
                    var update = _templateRepository.Update(template.Id,template);
                    IsValid = true;
                    result.JsonData = _templateRepository.GetAllTemPlate();
                }
                else
                {
                    error.ErrorMessage = "Tên đã báo cáo đã bị trùng ở cấp hiện tại!!!";
                    result.Errors.Add(error);
                }
            }
            else
            {
                error.ErrorMessage = "Báo cáo không tồn tại!!!";
                result.Errors.Add(error);
            }
            result.IsValid = IsValid;
            // The Result is wrapped in an anonymous object, so this body is shaped {"result":
            // {...}}, one level deeper than the bare Result the other actions return.
            return Ok(new {result});
        }

        /// <summary>
        /// The leading slash makes this route absolute, replacing the api/Template prefix. Only
        /// templates stored under the signed-in user's id are listed.
        /// </summary>
        [HttpGet("/api/CustomTemplate/Get")]
        public ActionResult GetAllCustomTempalte()
        {
            Result result = new Result();
            string userId = _userService.GetUserIdOnline();
            result.JsonData = _templateRepository.GetListTemplateByUserId(userId);
            result.IsValid = true;
            return Ok(result);
        }


        [HttpGet("/api/CustomTemplate/{templateId}")]
        public ActionResult GetCustomTempalte(string templateId)
        {
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            if (ValidationObject.ValidObjectId(templateId))
            {
                var template = _templateRepository.GetCustomTemplate(templateId);
                // A template owned by someone else gives null JsonData with IsValid true, the same
                // answer as a missing template, so callers cannot tell the two cases apart.
                result.JsonData = template != null && template.UserId == _userService.GetUserIdOnline() ? template : null;
                IsValid = true;
            }
            else
            {
                error.ErrorMessage = "Tham số không hợp lệ !!!";
                result.Errors.Add(error);
            }
            result.IsValid = IsValid;
            return Ok(result);
        }

        [HttpPost("/api/CustomTemplate")]
        public ActionResult AddCustomTempalte([FromBody] Models.Request.TemplateCustomRequest request)
        {
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            string userId = _userService.GetUserIdOnline();
            if (request != null && !string.IsNullOrEmpty(request.TemplateName))
            {
                Models.TemplateCustom templateAdd = new Models.TemplateCustom();
                templateAdd.Consultation = request.Consultation;
                templateAdd.Diagnose = request.Diagnose;
                templateAdd.Discuss = request.Discuss;
                templateAdd.MicrobodyDescribe = request.MicrobodyDescribe;
                templateAdd.Recommendation = request.Recommendation;
                templateAdd.TemplateName = request.TemplateName;
                templateAdd.Code = request.Code;
                templateAdd.UserId = userId;
                var kq = _templateRepository.AddCustomTemplate(templateAdd);
                // AddCustomTemplate reports through an int. Zero is treated as failure, and any
                // other value as success, after which the caller's list is reloaded.
                if (kq != 0)
                {
                    IsValid = true;
                    result.JsonData = _templateRepository.GetListTemplateByUserId(userId);
                }
                else
                {
                    error.ErrorMessage = "Lỗi khi thêm";
                    result.Errors.Add(error);
                }
            } else
            {
                error.ErrorMessage = "Tham số không hợp lệ";
                result.Errors.Add(error);
            }
            result.IsValid = IsValid;
            return Ok(result);
        }

        [HttpGet("/api/CustomTemplate/Update/{templateId}")]
        public ActionResult UpdateCustomTempalte([FromBody] Models.Request.TemplateCustomRequest request, string templateId)
        {
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            string userId = _userService.GetUserIdOnline();
            if (request == null)
                return Ok(new Result("Tham số không hợp lệ"));
            var templateExist = _templateRepository.GetCustomTemplate(templateId);
            if (templateExist == null || templateExist.UserId != userId) {
                return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
            }
            templateExist.Code = request.Code;
            templateExist.Consultation = request.Consultation;
            templateExist.Diagnose = request.Diagnose;
            templateExist.Discuss = request.Discuss;
            templateExist.MicrobodyDescribe = request.MicrobodyDescribe;
            templateExist.Recommendation = request.Recommendation;
            templateExist.TemplateName = request.TemplateName;
            // As with adding, a zero return from UpdateCustomTemplate counts as failure and leaves
            // IsValid false.
            var kq = _templateRepository.UpdateCustomTemplate(templateExist);
            if (kq != 0)
            {
                IsValid = true;
                result.JsonData = _templateRepository.GetListTemplateByUserId(userId);
            }
            else
            {
                error.ErrorMessage = "Lỗi khi thêm";
                result.Errors.Add(error);
            }
            result.IsValid = IsValid;
            return Ok(result);
        }

        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPost("Drag&Drop/{templateId}")]
        public ActionResult DragDrop([FromBody] Models.Request.TemplateRequest request, string templateId)
        {
            if (!ModelState.IsValid)
                return Ok(new Result(ModelState));
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            var template = _templateRepository.GetById(templateId);
            if (template == null)
            {
                return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
            }
            template.Code = request.Code;
            template.Consultation = request.Consultation;
            template.Diagnose = request.Diagnose;
            template.Discuss = request.Discuss;
            template.MicrobodyDescribe = request.MicrobodyDescribe;
            template.ParentId = request.ParentId;
            template.Recommendation = request.Recommendation;
            template.TemplateName = request.TemplateName;
            _templateRepository.Update(template.Id, template);
            IsValid = true;
            result.JsonData = _templateRepository.GetAllTemPlate();
            result.IsValid = IsValid;
            return Ok(result);
        }
        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPost("UpdateAll")]
        public ActionResult UpdateAll([FromBody] Models.Request.UpdateTemplatesRequest request)
        {
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            ValidationObject validation = new ValidationObject();
            if (request != null)
            {
                result.JsonData = _templateRepository.UpdateAll(request.JsonData);
                IsValid = true;
            }
            else
            {
                error.ErrorMessage = "Tham số không hợp lệ!!!";
                result.Errors.Add(error);
            }
            result.IsValid = IsValid;
            return Ok(result);
        }
        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPost("Import")]
        public async Task<ActionResult> SaveAsync(IEnumerable<IFormFile> files)
        {
            Result result = new Result();
            ErrorObject error = new ErrorObject();
            bool IsValid = false;
            if (files != null)
            {
                foreach (var file in files)
                {
                    var contentDisposition = ContentDispositionHeaderValue.Parse(file.ContentDisposition);
                    string filename = Path.GetFileName(contentDisposition.FileName.ToString().Trim('"'));
                    // This gate only requires ".json" somewhere in the name, so "a.json.txt"
                    // passes here and is rejected later by the extension check after it has been
                    // saved.
                    if (filename.Contains(".json"))
                    {
                        // A millisecond Unix timestamp prefix, for example "<ms>_templates.json",
                        // keeps repeated uploads of the same name from overwriting each other in
                        // App_Data.
                        string fileName = DateTimeOffset.Now.ToUnixTimeMilliseconds() + "_" + filename;
                        if (!Directory.Exists(Path.Combine(_webHostEnvironment.ContentRootPath, "App_Data")))
                        {
                            Directory.CreateDirectory(Path.Combine(_webHostEnvironment.ContentRootPath, "App_Data"));
                        }
                        string physicalPath = Path.Combine(_webHostEnvironment.ContentRootPath, "App_Data", fileName);

                        try
                        {
                            // FileMode.Create truncates any existing file. A copy failure is
                            // recorded, but processing still continues to the parsing step for the
                            // same path.
                            using (var fileStream = new FileStream(physicalPath, FileMode.Create))
                            {
                                await file.CopyToAsync(fileStream);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Fatal(ex);
                            error.ErrorMessage = "Rip " + ex.Message;
                            result.Errors.Add(error);
                        }
                        try
                        {
                            FileInfo fileInfo = new FileInfo(physicalPath);
                            var extention = fileInfo.Extension;
                            if (extention.Equals(".json"))
                            {
                                try
                                {
                                    using (StreamReader fs = new StreamReader(physicalPath))
                                    {
                                        var json = fs.ReadToEnd();
                                        // The whole file must deserialize as a JSON array of
                                        // TemplateItem. Any parse error is caught below and
                                        // reported as an invalid JSON format.
                                        var templates = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TemplateItem>>(json);


                                        // A snapshot of the current templates is written before
                                        // any change. If BackUpDB returns null or empty, this file
                                        // is not applied.
                                        string backup = BackUpDB();
                                        if (!string.IsNullOrEmpty(backup))
                                        {
                                            // The empty-id constant is passed as the starting id.
                                            // Only a result of 1 counts as success, after which
                                            // the refreshed template list is returned.
                                            var rs = _templateRepository.CompareTemplate(Constants.OBJECT_ID_EMPTY, templates);
                                            if (rs == 1)
                                            {
                                                result.JsonData = _templateRepository.GetAllTemPlate();
                                                IsValid = true;
                                            }
                                            else
                                            {
                                                // On any other result, the backup file is read back
                                                // and parsed and its path is logged, and then a save
                                                // error is reported for this upload.
                                                try
                                                {
                                                    using (StreamReader backupStream = new StreamReader(backup))
                                                    {
                                                        var backupJson = backupStream.ReadToEnd();
                                                        var backupTemplates = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.TemplateItem>>(backupJson);
                                                    }
                                                    log.Info("[BackUP] [RestoreComplete] " + backup);
                                                }
                                                catch (Exception ex)
                                                {
                                                    log.Fatal(ex);
                                                    log.Fatal($"[BackUP] [FileName] " + backup);
                                                }

                                                error.ErrorMessage = "Lỗi khi lưu cập nhật";
                                                result.Errors.Add(error);
                                            }
                                        }
                                        else
                                        {
                                            error.ErrorMessage = "Lỗi khi BackUp File";
                                            result.Errors.Add(error);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Fatal(ex);
                                    // This catch also covers exceptions thrown inside BackUpDB and
                                    // CompareTemplate, so failures there are reported as an
                                    // invalid JSON format too.
                                    error.ErrorMessage = "Định dạng trong file json không hợp lệ";
                                    result.Errors.Add(error);
                                }
                            }
                            else
                            {
                                error.ErrorMessage = "File không đúng định dạng (.json)!!!";
                                result.Errors.Add(error);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Fatal(ex);
                            error.ErrorMessage = "Rip " + ex.Message;
                            result.Errors.Add(error);
                        }
                    }
                    else
                    {
                        error.ErrorMessage = "File không đúng định dạng (.json)!!!";
                        result.Errors.Add(error);
                    }
                }
            }
            result.IsValid = IsValid;
            return Ok(result);
        }
        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPost("ImportCsv")]
        public ActionResult ImportCsv(Models.Request.UploadRequest request)
        {
            // Registers the code-page encodings that ExcelDataReader needs to read legacy .xls
            // files on .NET Core.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The upload is saved in an "Address" folder beside the entry assembly, not under the
            // content root used by the JSON import.
            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            IExcelDataReader excelReader = null;
            string msg = "";
            DataSet dsTable = new DataSet();
            string pathUrl = Path.Combine(path, "Address");
            if (!Directory.Exists(pathUrl))
            {
                Directory.CreateDirectory(pathUrl);
            }
            // Path.GetFileName keeps only the last path segment of the client-supplied name. A
            // later upload with the same name overwrites the earlier file.
            var fileName = Path.GetFileName(request.FormFile.FileName);
            using (var fileStream = new FileStream(Path.Combine(pathUrl, fileName), FileMode.Create))
            {
                request.FormFile.CopyTo(fileStream);
                // The stream is rewound after the copy. Without it the reader would start at the
                // end of the file and find nothing.
                fileStream.Position = 0;

                // The extension match is case-sensitive, so "BOOK.XLSX" falls through to the
                // unsupported message.
                if (request.FormFile.FileName.EndsWith(".xls"))
                {
                    excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream);
                }
                else if (request.FormFile.FileName.EndsWith(".xlsx"))
                {
                    excelReader = ExcelReaderFactory.CreateOpenXmlReader(fileStream);
                }
                else
                {
                    msg = "The file format is not supported.";
                }

                if (excelReader == null)
                    return Content(msg);

                // AsDataSet without configuration returns the header row as ordinary data, which
                // is why the loop below starts at row 1.
                dsTable = excelReader.AsDataSet();
                excelReader.Close();
                List<Models.Template> template = new List<Models.Template>();

                if (dsTable != null && dsTable.Tables.Count > 0)
                {
                    DataTable dtTable = dsTable.Tables[0];
                    for (int i = 1; i < dtTable.Rows.Count; i++)
                    {
                        // Column 0 holds the code, column 1 the name, and column 2 the content,
                        // which is stored as Consultation. A sheet with fewer than three columns
                        // makes these indexers throw.
                        string code = dtTable.Rows[i][0].ToString();
                        string tenMau = dtTable.Rows[i][1].ToString();
                        string noiDung = dtTable.Rows[i][2].ToString();
                        Models.Template temp = new Models.Template();
                        temp.Code = code;
                        temp.TemplateName = tenMau;
                        temp.Consultation = noiDung;
                        temp.ParentId = Constants.OBJECT_ID_EMPTY;
                        // Rows are added directly under the empty-id parent, without the duplicate
                        // code or name checks that Add performs.
                        _templateRepository.Add(temp);
                    }
                }
            }


            return Content("");
        }

        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPost("Remove")]
        public ActionResult Remove(string[] fileNames)
        {
            if (fileNames != null)
            {
                foreach (var fullFileName in fileNames)
                {
                    var fileName = Path.GetFileName(fullFileName);
                    var physicalPath = Path.Combine(_webHostEnvironment.ContentRootPath, "App_Data", fileName);

                    if (System.IO.File.Exists(physicalPath))
                    {
                        System.IO.File.Delete(physicalPath);
                    }
                }
            }
            return Content("");
        }

        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpGet("MigrageCode")]
        public ActionResult MigrageCode()
        {
            // Renumbers every template whose code is exactly "MSCT-001" in list order. With three
            // such templates the codes become MSCT-001, MSCT-002 and MSCT-003.
            var data = _templateRepository.GetAll();
            data = data.Where(t => t.Code == "MSCT-001").ToList();
            int i = 1;
            foreach (var item in data)
            {
                // "D3" pads to at least three digits. The thousandth match therefore becomes
                // MSCT-1000. A repeat run finds only the first template still carrying MSCT-001,
                // so it changes nothing further.
                item.Code = "MSCT-" + i.ToString("D3");
                _templateRepository.Update(item.Id, item);
                i++;
            }
            return Ok(new Result(true));
        }

        /// <summary>
        /// Writes the current export list as JSON into BackUpTemplate and returns the file's full
        /// path, or null if the write fails. The name has one-second resolution, so two backups in
        /// the same second share a name and the later one overwrites the first.
        /// </summary>
        private string BackUpDB()
        {
            string file = String.Format("{0:HH_mm_ss_dd_MM_yyyy}", DateTimeOffset.Now) + ".json";
            if (!Directory.Exists(Path.Combine(_webHostEnvironment.ContentRootPath, "BackUpTemplate")))
            {
                Directory.CreateDirectory(Path.Combine(_webHostEnvironment.ContentRootPath, "BackUpTemplate"));
            }
            // The fetch and serialization happen outside the try block, so exceptions from them
            // propagate to SaveAsync rather than producing a null return.
            var data = _templateRepository.GetAllTemPlateExport();
            var jsonResponse = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            string physicalPath = Path.Combine(_webHostEnvironment.ContentRootPath, "BackUpTemplate", file);
            try
            {
                System.IO.File.WriteAllText(physicalPath, jsonResponse);
                return physicalPath;
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return null;
            }
        }
        }
    }
