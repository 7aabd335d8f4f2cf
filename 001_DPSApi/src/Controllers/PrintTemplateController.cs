/*
 * Manages HTML print templates and renders them for a report. GetTemplateById fills a stored
 * template's placeholders and returns the result without saving it: up to ten key-image slots
 * become inline base64 JPEGs or are cut out, report properties named by auto-complete fields are
 * copied in by reflection, and fixed markers get the current date and time. AddTemplate and
 * UpdateTemplate enforce unique names and rewrite editor attributes before storing content.
 * SavePDF writes client HTML into a dated folder under the content root, hands it to a PDF
 * conversion, and returns the PDF's relative path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using DPSApi.Helper;
using Helpers;
using log4net;
using log4net.Filter;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Models;
using Models.Request;
using Repository;
using Repository.IRepository;
using static Utilities.Constants;

namespace DPSApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Produces("application/json")]
    [Authorize("Bác sĩ duyệt,Bác sĩ đọc,admin")]
    public class PrintTemplateController : ControllerBase
    {
        /// <summary>
        /// Supplies WebRootPath as the fallback image root and ProcesePdfFile for the PDF
        /// conversion.
        /// </summary>
        private Microsoft.Extensions.Options.IOptions<AppSettings> _settings;
        private readonly IPrintTemplateRepository templateRepository;
        private readonly IReportRepository reportRepository;
        private readonly IKeyImageRepository keyImageRepository;
        private readonly IAutoCompleteFieldRepository autoCompleteFieldRepository;
        private readonly IWebHostEnvironment _hostingEnvironment;
        private readonly ILog log = LogManager.GetLogger(typeof(PrintTemplateController));

        public PrintTemplateController(IPrintTemplateRepository templateRepository,
            IReportRepository reportRepository, IKeyImageRepository keyImageRepository,
            IAutoCompleteFieldRepository autoCompleteFieldRepository,
            Microsoft.Extensions.Options.IOptions<AppSettings> _settings,
         IWebHostEnvironment hostingEnvironment)
        {
            this.templateRepository = templateRepository;
            this.reportRepository = reportRepository;
            this.keyImageRepository = keyImageRepository;
            this.autoCompleteFieldRepository = autoCompleteFieldRepository;
            this._settings = _settings;
            _hostingEnvironment = hostingEnvironment;
        }



        [HttpPost("Get")]
        public ActionResult GetTemplateById([FromBody] PrintGetTemplateRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            Result result = new Result();
            ErrorObject errorObject = new ErrorObject();
            bool isValid = false;
            // Both ids must pass ValidObjectId. Otherwise control falls to the final else and
            // returns a parameter error without touching any repository.
            if (request != null && Utilities.ValidationObject.ValidObjectId(request.ReportId) && Utilities.ValidationObject.ValidObjectId(request.TemplateId))
            {
                PrintTemplate printTemplate = templateRepository.GetById(request.TemplateId);
                if (printTemplate == null)
                {
                    // Unlike the model-state path, responses from here on are wrapped in an
                    // anonymous object, so clients find the Result under a result property.
                    return Ok(new { result = new Result(Utilities.ErrorConstants.CommonMessage.NOT_FOUND) });
                }
                PrintReportItem report = reportRepository.GetPrintReportItemById(request.ReportId);
                IEnumerable<AutoCompleteField> lstFields = autoCompleteFieldRepository.GetAll();
                // Slots {Image1} to {Image10} are matched by position in request.KeyImages. With
                // three ids, slots 1 to 3 get images and slots 4 to 10 are removed, and any id
                // past the tenth is ignored.
                for (int i = 0; i < 10; i++)
                {
                    if (i < request.KeyImages.Count)
                    {
                        // A single malformed id aborts the whole render with an error, discarding
                        // the images already inlined.
                        if (Utilities.ValidationObject.ValidObjectId(request.KeyImages[i]))
                        {
                            KeyImages keyImage = keyImageRepository.GetById(request.KeyImages[i]);
                            // The stored ImagePath uses '/' and is converted to the platform
                            // separator. The file is read from FileDirectory, or from WebRootPath
                            // when that is empty, under Uploads/KeyImage. The larger variant is
                            // read by turning .jpg into _big.jpg, so a/b.jpg is read as
                            // Uploads/KeyImage/a/b_big.jpg.
                            string imagePath = keyImage.ImagePath.Replace('/', Path.DirectorySeparatorChar);
                            var rootPath = string.IsNullOrEmpty(keyImage.FileDirectory) ? _settings.Value.WebRootPath : keyImage.FileDirectory;
                            string filePath = Path.Combine(rootPath, "Uploads", "KeyImage", imagePath);
                            string bigImagePath = filePath.Replace(".jpg", "_big.jpg");
                            byte[] imageArray = System.IO.File.ReadAllBytes(bigImagePath);
                            string base64ImageRepresentation = Convert.ToBase64String(imageArray);
                            // Only the text up to the placeholder's closing brace is replaced, so
                            // the template's own closing quote still ends the src attribute, which
                            // now holds a data URI. The braces match literally because they do not
                            // form a quantifier.
                            printTemplate.Content = Regex.Replace(printTemplate.Content, " src=\"{Image" + (i + 1) + "}", " src=\"data:image/jpeg;base64," + base64ImageRepresentation);
                        }
                        else
                        {
                            result.IsValid = false;
                            errorObject.ErrorMessage = "KeyImage Id Không hợp lệ!!!";
                            result.Errors.Add(errorObject);
                            return Ok(new { result });
                        }
                    }
                    else
                    {
                        // An unused slot's img tag is removed only on an exact text match, in one
                        // of two attribute orders; the second has onclick last and a double space.
                        // Tags written any other way keep their placeholder.
                        string textFirst = "<img alt=\"Image" + (i + 1) + "\" class=\"fimg\" id=\"fimg" + (i + 1) + "\" onclick=\"editImage(this)\" src=\"{Image" + (i + 1) + "}\" style=\"width:400px;height:auto;\">";
                        string textSecond = "<img alt=\"Image" + (i + 1) + "\" class=\"fimg\" id=\"fimg" + (i + 1) + "\"  src=\"{Image" + (i + 1) + "}\" style=\"width:400px;height:auto;\" onclick=\"editImage(this)\">";
                        printTemplate.Content = printTemplate.Content.Replace(textFirst, "");
                        printTemplate.Content = printTemplate.Content.Replace(textSecond, "");

                    }

                }
                // Each remaining field is filled from the PrintReportItem property named by its
                // DefaultField. Image, the date and time parts and ObjectType are skipped here,
                // and ObjectType is handled just below.
                foreach (AutoCompleteField autoCompleteField in lstFields)
                {
                    if (!autoCompleteField.DefaultField.Equals("Image")
                        && !autoCompleteField.DefaultField.Equals("Day")
                        && !autoCompleteField.DefaultField.Equals("Month")
                        && !autoCompleteField.DefaultField.Equals("Year")
                        && !autoCompleteField.DefaultField.Equals("Minute")
                        && !autoCompleteField.DefaultField.Equals("Hour")
                        && !autoCompleteField.DefaultField.Equals("ObjectType"))
                    {
                        try
                        {
                            // GetProperty returns null when no such property exists. The exception
                            // that follows is caught and logged, and the loop continues with that
                            // placeholder left as it was.
                            var value = report.GetType().GetProperty(autoCompleteField.DefaultField).GetValue(report);
                            string val = value == null ? "" : value.ToString();
                            if (!string.IsNullOrEmpty(val))
                            {
                                // The pattern wraps Name in two '.' wildcards that each match any
                                // one character, so Name X matches {X} or [X] together with its
                                // delimiters. Values are HTML-decoded first, and an empty value
                                // erases the placeholder.
                                printTemplate.Content = Regex.Replace(printTemplate.Content, string.Format(".{0}.", autoCompleteField.Name), HttpUtility.HtmlDecode(val));
                            }
                            else
                            {
                                printTemplate.Content = Regex.Replace(printTemplate.Content, string.Format(".{0}.", autoCompleteField.Name), "");
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Fatal(ex);
                        }
                    }
                    if (autoCompleteField.DefaultField.Equals("ObjectType"))
                    {
                        try
                        {
                            // An empty or missing BHYT on the report selects the first label, and
                            // any other value selects the BHYT label.
                            string objectType = string.IsNullOrEmpty(report.BHYT) ? "Viện phí" : "BHYT";
                            printTemplate.Content = Regex.Replace(printTemplate.Content, string.Format(".{0}.", autoCompleteField.Name), objectType);
                        }
                        catch (Exception ex)
                        {
                            log.Fatal(ex);
                        }
                    }
                }
                // These markers use server local time without zero padding, so at 9:05 the hour
                // marker becomes 9 and the minute marker becomes 5.
                printTemplate.Content = Regex.Replace(printTemplate.Content, ".GioHienTai.", DateTime.Now.Hour.ToString());
                printTemplate.Content = Regex.Replace(printTemplate.Content, ".PhutHienTai.", DateTime.Now.Minute.ToString());
                printTemplate.Content = Regex.Replace(printTemplate.Content, ".NgayHienTai.", DateTime.Now.Day.ToString());
                printTemplate.Content = Regex.Replace(printTemplate.Content, ".ThangHienTai.", DateTime.Now.Month.ToString());
                printTemplate.Content = Regex.Replace(printTemplate.Content, ".NamHienTai.", DateTime.Now.Year.ToString());
                printTemplate.Content = printTemplate.Content;
                isValid = true;
                // The filled content is only returned in JsonData; this method never writes it
                // back to the repository.
                result.JsonData = printTemplate;

            }
            else
            {
                errorObject.ErrorMessage = "Tham số không hợp lệ !!!";
                result.Errors.Add(errorObject);
            }
            result.IsValid = isValid;
            return Ok(new { result });
        }

        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPost]
        public ActionResult AddTemplate([FromBody] PrintTemplateRequest template)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            // Check exist
            PrintTemplate exist = templateRepository.GetExist("TemplateName", template.TemplateName);
            // GetExist looks for a template whose TemplateName equals the new one, and a hit
            // returns an error before anything is stored.
            if (exist != null)
            {
                return Ok(new Result("Tên mẫu in đã tồn tại"));
            }
            // Add
            PrintTemplate templateAdd = new PrintTemplate();
            templateAdd.TemplateName = template.TemplateName;
            templateAdd.Priority = template.Priority;
            templateAdd.Content = template.Content;
            // For each slot 1 to 10 the data-cke-saved-src="{ImageN}" attribute is dropped. The
            // data-cke-pa-onclick to onclick rename does not depend on i, so only its first pass
            // changes anything.
            for (int i = 1; i <= 10; i++)
            {
                templateAdd.Content = Regex.Replace(templateAdd.Content, "data-cke-saved-src=\"{Image" + i + "}\"", "");
                templateAdd.Content = Regex.Replace(templateAdd.Content, "data-cke-pa-onclick", "onclick");
            }

            var obj = templateRepository.Add(templateAdd);
            return Ok(new Result(true, obj));

        }

        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpPut("{templateId}")]
        public ActionResult UpdateTemplate([FromBody] PrintTemplateRequest template, string templateId)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            // Check exist
            PrintTemplate exist = templateRepository.GetExist("TemplateName", template.TemplateName, templateId);
            // The name check runs before the existence check and is also given templateId. A
            // missing template is reported only when the name check finds nothing.
            if (exist != null)
            {
                return Ok(new Result("Tên mẫu in đã tồn tại"));
            }


            PrintTemplate templateUpdate = templateRepository.GetById(templateId);
            if (templateUpdate == null)
            {
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.NOT_FOUND));
            }
            templateUpdate.TemplateName = template.TemplateName;
            templateUpdate.Content = template.Content;
            templateUpdate.Priority = template.Priority;
            // This is the same rewrite as AddTemplate, so edited content is stored in the same
            // form as new content.
            for (int i = 1; i <= 10; i++)
            {
                templateUpdate.Content = Regex.Replace(templateUpdate.Content, "data-cke-saved-src=\"{Image" + i + "}\"", "");
                templateUpdate.Content = Regex.Replace(templateUpdate.Content, "data-cke-pa-onclick", "onclick");
            }
            var obj = templateRepository.Update(templateId, templateUpdate);
            return Ok(new Result(true, obj));

        }

        [HttpGet]
        public ActionResult GetAll()
        {
            IEnumerable<PrintTemplate> templates = templateRepository.GetAll();
            return Ok(new Result(true, templates));
        }

        [HttpGet("{templateId}")]
        public ActionResult GetAll(string templateId)
        {
            // A missing id is not an error here: the Result is successful and carries null.
            PrintTemplate template = templateRepository.GetById(templateId);
            return Ok(new Result(true, template));
        }

        [Authorize("Quản lý mẫu báo cáo / mẫu in")]
        [HttpDelete("{templateId}")]
        public ActionResult DeletePrintTempalte(string templateId)
        {
            // Deleting an unknown id returns NOT_FOUND without calling Delete.
            PrintTemplate templateDelete = templateRepository.GetById(templateId);
            if (templateDelete == null)
            {
                return Ok(new Result(Utilities.ErrorConstants.CommonMessage.NOT_FOUND));
            }
            bool isSuccess = templateRepository.Delete(templateDelete);
            return Ok(new Result(true));

        }


        [HttpPost("/api/PrintTemplate/SavePDF")]
        public ActionResult SavePDF([FromBody] RequestSavePDF requestSavePDF)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            Result result = new Result();
            ErrorObject errorObject = new ErrorObject();
            bool isValid = false;
            #region save pdf

            // Both subtrees get one unpadded folder level each for year, month and day. The
            // relative forms are kept for the response, while the absolute forms under
            // ContentRootPath are used for writing.
            string PathHtml = Path.Combine("Reports", "Html", DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());
            string pathPDF = Path.Combine("Reports", "Pdf", DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());
            string pathPdfFile = Path.Combine(_hostingEnvironment.ContentRootPath, pathPDF);
            string pathHtmlPathPath = Path.Combine(_hostingEnvironment.ContentRootPath, PathHtml);
            // Each folder is created on demand, and CreateDirectory also creates any missing
            // parent folders.
            if (!Directory.Exists(pathPdfFile))
            {
                Directory.CreateDirectory(pathPdfFile);
            }
            if (!Directory.Exists(pathHtmlPathPath))
            {
                Directory.CreateDirectory(pathHtmlPathPath);
            }
            // Names join ReportId with the current millisecond (0 to 999), so report r1 at
            // millisecond 42 gives r1_42.html and r1_42.pdf, a pair that shares one stem.
            int milliseconds = DateTime.Now.Millisecond;
            string nameHtml = requestSavePDF.ReportId + "_" + milliseconds + ".html";
            string namePdf = requestSavePDF.ReportId + "_" + milliseconds + ".pdf";
            string pdfFolder = pathPdfFile;
            string htmlFolder = pathHtmlPathPath;
            pathPdfFile = Path.Combine(pathPdfFile, namePdf);
            pathHtmlPathPath = Path.Combine(pathHtmlPathPath, nameHtml);
            // ReportId is client text placed inside a file name. A name that resolves outside its
            // folder, or into a subfolder of it, gets a parameter error before anything is
            // written.
            if (!IsInsideFolder(pdfFolder, pathPdfFile) || !IsInsideFolder(htmlFolder, pathHtmlPathPath))
            {
                errorObject.ErrorMessage = "Tham số không hợp lệ !!!";
                result.Errors.Add(errorObject);
                result.IsValid = isValid;
                return Ok(result);
            }
            // The writer is disposed before conversion, so the HTML file is complete and closed
            // when its path goes to ConvertHtmlToPDF with the configured ProcesePdfFile value.
            using (StreamWriter outputFile = System.IO.File.CreateText(pathHtmlPathPath))
            {
                outputFile.Write(requestSavePDF.Html);
            }
            Utilities.Utilities.ConvertHtmlToPDF(_settings.Value.ProcesePdfFile, pathHtmlPathPath, pathPdfFile);
            pathPDF = Path.Combine(pathPDF, namePdf);
            isValid = true;
            // The response carries the path relative to the content root, such as
            // Reports/Pdf/…/r1_42.pdf, not the absolute path used for writing.
            result.JsonData = pathPDF;
            result.IsValid = isValid;
            #endregion 
            return Ok(result);
        }

        /// <summary>
        /// Resolves both paths to full form, then requires two things, ignoring case: the file must
        /// start with the folder plus a trailing separator, and its parent must be exactly that
        /// folder. The added separator stops a sibling folder 70 from passing as folder 7. The
        /// parent check rejects a name such as a/b that nests the file one level down.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullFile = Path.GetFullPath(filePath);
            return fullFile.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase)
                && Path.GetDirectoryName(fullFile).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar == fullFolder;
        }

        /// <summary>
        /// Maps states 1 to 4 to their labels; every other value, including 0 and negatives, gets
        /// the default label.
        /// </summary>
        private string ReportState(int i)
        {
            switch (i)
            {
                case 1: return "Đang đọc";
                case 2: return "Chờ duyệt";
                case 3: return "Đang duyệt";
                case 4: return "Đã duyệt";
                default: return "Đã chụp";
            }
        }
    }
}
