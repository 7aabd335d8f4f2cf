/*
 * Drives the template, custom-template and print-template endpoints end to end through the shared
 * ApiFixture, tagging every name, code and file with a random suffix so runs against the same
 * database don't collide. Tests create records over HTTP or straight through repositories resolved
 * from the host's service provider, then read them back through other routes to check tree shape,
 * naming, ownership and role checks. Helpers find JSON elements, build an in-memory xlsx workbook
 * and create a visit with a report for the print tests. Files written under the content root or a
 * temp folder are deleted by the tests that create them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Models;
using MongoDB.Driver;
using Repository.IRepository;
using Xunit;
using static DPS.Tests.ApiFixture;

namespace DPS.Tests
{
    [Collection("api")]
    public class TemplateTests
    {
        private readonly ApiFixture _api;
        /// <summary>
        /// Eight hex characters of a new GUID; xUnit builds a fresh class instance per test, so
        /// each test gets its own suffix.
        /// </summary>
        private readonly string _s = Guid.NewGuid().ToString("N").Substring(0, 8);

        public TemplateTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Returns the first array element whose key property equals name; First throws when
        /// nothing matches, so a bare call also serves as an existence assertion. The key defaults
        /// to the camel-case name API responses use, while the export file uses PascalCase keys
        /// such as TemplateName.
        /// </summary>
        private static JsonElement Find(JsonElement items, string name, string key = "templateName")
        {
            return items.EnumerateArray().First(t => t.GetProperty(key).GetString() == name);
        }

        /// <summary>
        /// Resolves T from a new scope so scoped services such as repositories can be used outside
        /// a request.
        /// </summary>
        private T Service<T>()
        {
            return _api.Services.CreateScope().ServiceProvider.GetRequiredService<T>();
        }

        [Fact]
        public async Task ReportTemplatesFromImportToExport()
        {
            var client = await _api.SignedIn();
            var root = Service<IWebHostEnvironment>().ContentRootPath;
            // Set one second early to give the LastWriteTime filter on backups at the end some
            // slack.
            var started = DateTime.Now.AddSeconds(-1);
            // Import tree: body part BP holding template A (code A-suffix, diagnose d), which
            // holds AC (diagnose ac).
            var json = "[{\"TemplateName\":\"BP " + _s + "\",\"Child\":[{\"TemplateName\":\"A " + _s + "\",\"Code\":\"A-" + _s + "\",\"Diagnose\":\"d\",\"Child\":[{\"TemplateName\":\"AC " + _s + "\",\"Diagnose\":\"ac\",\"Child\":[]}]}]}]";
            // Sent as a file in the files field; the t-prefixed file name is what the App_Data
            // search at the end matches.
            var form = new MultipartFormDataContent { { new StringContent(json), "files", "t" + _s + ".json" } };
            // The Import response's jsonData is the whole tree, body parts at the top and
            // templates nested under child.
            var tree = (await _api.Post("/api/Template/Import", form)).GetProperty("jsonData");
            var bp = Find(tree, "BP " + _s);
            var a = Find(bp.GetProperty("child"), "A " + _s).GetProperty("templateId").GetString();
            var ac = Find(Find(bp.GetProperty("child"), "A " + _s).GetProperty("child"), "AC " + _s).GetProperty("templateId").GetString();
            Assert.Equal("ac", Data(await _api.Get("/api/Template/" + ac)).GetProperty("diagnose").GetString());
            var bpId = bp.GetProperty("templateId").GetString();

            // IsFirstChild with a body-part id as parent places B directly under BP; the response
            // again carries the full tree, from which B's new id is read.
            var added = await _api.Post("/api/Template", new { TemplateName = "B " + _s, Code = "B-" + _s, ParentId = bpId, IsFirstChild = true });
            var b = Find(Find(added.GetProperty("jsonData"), "BP " + _s).GetProperty("child"), "B " + _s).GetProperty("templateId").GetString();
            // Without IsFirstChild the parent id names a template, here A, so C becomes A's child.
            Assert.True((await _api.Post("/api/Template", new { TemplateName = "C " + _s, Code = "C-" + _s, ParentId = a })).GetProperty("isValid").GetBoolean());
            // Renames A to A2 and changes its diagnose while keeping code and place; this route
            // wraps its validity flag in result.
            var put = await _api.Put("/api/Template/" + a, new { TemplateName = "A2 " + _s, Code = "A-" + _s, Diagnose = "d2", ParentId = bpId, IsFirstChild = true });
            Assert.True(put.GetProperty("result").GetProperty("isValid").GetBoolean());

            // GetAllName prefixes each name with one "-- " per template level: A2 sits directly
            // under BP and gets one, C under A2 gets two.
            var names = (await _api.Get("/api/Template/GetAllName")).GetProperty("jsonData").EnumerateArray().Select(t => t.GetProperty("templateName").GetString()).ToList();
            Assert.Contains("-- A2 " + _s, names);
            Assert.Contains("-- -- C " + _s, names);
            // Export is read as raw text with the signed-in client; its PascalCase keys are why
            // Find gets a key argument here.
            var export = JsonDocument.Parse(await client.GetStringAsync("/api/Template/Export")).RootElement;
            var a2 = Find(Find(export, "BP " + _s, "TemplateName").GetProperty("Child"), "A2 " + _s, "TemplateName");
            Assert.Equal("d2", a2.GetProperty("Diagnose").GetString());
            // Only the lookup matters: it throws unless C is still under the renamed A2.
            Find(a2.GetProperty("Child"), "C " + _s, "TemplateName");
            // Counts every stored template and body part, so any record the re-import adds changes
            // the total.
            int Stored() => Service<ITemplateRepository>().GetAll().Count() + Service<IBodyPartRepository>().GetAll().Count();
            var count = Stored();
            // Wraps the exported BP subtree in an array, the same shape the first import used.
            var again = "[" + Find(export, "BP " + _s, "TemplateName").GetRawText() + "]";
            Data(await _api.Post("/api/Template/Import", new MultipartFormDataContent { { new StringContent(again), "files", "e" + _s + ".json" } }));
            // An unchanged count means the re-import matched existing body parts and templates
            // instead of adding copies.
            Assert.Equal(count, Stored());

            // Moves AC from under A2 to under B and renames it in one call; IsFirstChild false
            // makes ParentId a template id.
            Data(await _api.Post("/api/Template/Drag&Drop/" + ac, new { TemplateName = "AC2 " + _s, Code = "AC-" + _s, ParentId = b, IsFirstChild = false }));
            var moved = Data(await _api.Get("/api/Template/" + ac));
            Assert.Equal(b, moved.GetProperty("parentId").GetString());
            Assert.Equal("AC2 " + _s, moved.GetProperty("templateName").GetString());

            // A second user whose role the test expects to be refused both deletes and
            // MigrageCode.
            var reader = await _api.SignedInWith("rd" + _s, "Bác sĩ đọc");
            Assert.Equal(403, (int)(await reader.DeleteAsync("/api/Template/" + b)).StatusCode);
            Assert.Equal(403, (int)(await reader.GetAsync("/api/Template/MigrageCode")).StatusCode);
            await _api.Delete("/api/Template/" + b);
            // After deletion the lookup still answers, with a null jsonData, and a second delete
            // reports not found.
            Assert.Equal(JsonValueKind.Null, (await _api.Get("/api/Template/" + b)).GetProperty("jsonData").ValueKind);
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Delete("/api/Template/" + b)));

            // Stored upload names are expected to end in an underscore, one character and the
            // suffix; the t and e files imported above give exactly two matches, such as
            // "..._t1a2b3c4d.json".
            var uploads = Directory.GetFiles(Path.Combine(root, "App_Data"), "*_?" + _s + ".json");
            Assert.Equal(2, uploads.Length);
            foreach (var upload in uploads)
            {
                // Remove takes the bare file name in the fileNames form field and must delete that
                // file from App_Data.
                await client.PostAsync("/api/Template/Remove", new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("fileNames", Path.GetFileName(upload)) }));
                Assert.False(File.Exists(upload));
            }
            // Removes backup files written since started so the folder doesn't grow across runs.
            foreach (var backup in new DirectoryInfo(Path.Combine(root, "BackUpTemplate")).GetFiles().Where(f => f.LastWriteTime >= started))
            {
                backup.Delete();
            }
        }

        [Fact]
        public async Task AddChecksCodeNameAndParent()
        {
            // Stored straight through the repository, whose Add returns the record with its id.
            var bp = Service<IBodyPartRepository>().Add(new BodyPart { Name = "BP rules " + _s });
            var first = new { TemplateName = "R " + _s, Code = "R-" + _s, ParentId = bp.Id, IsFirstChild = true };
            Assert.True((await _api.Post("/api/Template", first)).GetProperty("isValid").GetBoolean());

            // Posting the identical payload again is expected to fail on the code, which the first
            // call already used.
            Assert.Equal("Mã mẫu đã tồn tại", Error(await _api.Post("/api/Template", first)));
            // A fresh code but the same name under the same body part fails with the
            // duplicate-name-at-this-level message.
            Assert.Equal("Tên báo cáo đã bị trùng ở cấp hiện tại!!!", Error(await _api.Post("/api/Template", new { TemplateName = "R " + _s, Code = "R2-" + _s, ParentId = bp.Id, IsFirstChild = true })));
            // Without IsFirstChild the body-part id is looked up as a template and not found.
            Assert.Equal("Báo cáo không tồn tại!!!", Error(await _api.Post("/api/Template", new { TemplateName = "X", Code = "X-" + _s, ParentId = bp.Id })));
            // A parent id that is not a valid ObjectId gets the invalid-id message.
            Assert.Equal("Id không hợp lệ", Error(await _api.Post("/api/Template", new { TemplateName = "X", Code = "X-" + _s, ParentId = "abc" })));
        }

        [Fact]
        public async Task UpdateAllMovesAndInsertsUnderTheRoot()
        {
            var bp = Service<IBodyPartRepository>().Add(new BodyPart { Name = "BP all " + _s });
            var p = Service<ITemplateRepository>().Add(new Template { TemplateName = "P " + _s, ParentId = bp.Id });
            // P and Q start as siblings under the body part; Q's diagnose is already HTML-encoded
            // text.
            var q = Service<ITemplateRepository>().Add(new Template { TemplateName = "Q " + _s, ParentId = bp.Id, Diagnose = "a &lt;b&gt;" });
            // The posted tree places Q under P and adds N, which has no TemplateId, so N is
            // created as a new template under P.
            var request = new { JsonData = new[] { new { TemplateId = bp.Id, Child = new object[] { new { TemplateId = p.Id, Child = new object[] { new { TemplateId = q.Id }, new { TemplateName = "N " + _s, Code = "N-" + _s } } } } } } };
            var tree = (await _api.Post("/api/Template/UpdateAll", request)).GetProperty("jsonData");

            var under = Find(Find(tree, "BP all " + _s).GetProperty("child"), "P " + _s).GetProperty("child").EnumerateArray().Select(t => t.GetProperty("templateName").GetString());
            // Sorting Q first makes the check independent of the order in which UpdateAll returns
            // children.
            Assert.Equal(new[] { "Q " + _s, "N " + _s }, under.OrderByDescending(n => n.StartsWith("Q")));
            // Diagnose is absent from the request, so the stored value must survive unchanged and
            // still encoded.
            Assert.Equal("a &lt;b&gt;", Service<ITemplateRepository>().GetById(q.Id).Diagnose);
            // A JSON null body yields the invalid-parameter message.
            Assert.Equal("Tham số không hợp lệ!!!", Error(await _api.Post("/api/Template/UpdateAll", new StringContent("null", Encoding.UTF8, "application/json"))));
        }

        [Fact]
        public async Task CustomTemplatesBelongToTheUser()
        {
            await _api.Post("/api/CustomTemplate", new { TemplateName = "U1 " + _s, Diagnose = "d1" });
            // Each POST answers with the caller's whole custom-template list, so U1's id is read
            // from this second response.
            var list = (await _api.Post("/api/CustomTemplate", new { TemplateName = "U2 " + _s })).GetProperty("jsonData");
            var id = Find(list, "U1 " + _s).GetProperty("id").GetString();
            Assert.Equal("d1", (await _api.Get("/api/CustomTemplate/" + id)).GetProperty("jsonData").GetProperty("diagnose").GetString());

            // Update is a GET carrying a JSON body, sent through the fixture's Send helper.
            await _api.Send(HttpMethod.Get, "/api/CustomTemplate/Update/" + id, new { TemplateName = "U1b " + _s, Diagnose = "d2" });
            // Another user must neither update nor read U1: the update reports not found and the
            // read returns a null jsonData.
            var other = await _api.SignedInWith("ct" + _s, "Bác sĩ đọc");
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Send(HttpMethod.Get, "/api/CustomTemplate/Update/" + id, new { TemplateName = "X " + _s }, other)));
            Assert.Equal(JsonValueKind.Null, (await _api.Get("/api/CustomTemplate/" + id, other)).GetProperty("jsonData").ValueKind);
            // An empty body gets the invalid-parameter message.
            Assert.Equal("Tham số không hợp lệ", Error(await _api.Send(HttpMethod.Get, "/api/CustomTemplate/Update/" + id, new StringContent("", Encoding.UTF8, "application/json"))));
            var mine = (await _api.Get("/api/CustomTemplate/Get")).GetProperty("jsonData");
            Assert.Equal("d2", Find(mine, "U1b " + _s).GetProperty("diagnose").GetString());
            Find(mine, "U2 " + _s);

            // An empty name, a malformed id and a well-formed id with no record each give their
            // own message; the malformed-id text differs from the empty-name one by a trailing "
            // !!!".
            Assert.Equal("Tham số không hợp lệ", Error(await _api.Post("/api/CustomTemplate", new { TemplateName = "" })));
            Assert.Equal("Tham số không hợp lệ !!!", Error(await _api.Get("/api/CustomTemplate/abc")));
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Send(HttpMethod.Get, "/api/CustomTemplate/Update/6b1ee0f7d1098a7073feffff", new { TemplateName = "x" })));
        }

        /// <summary>
        /// Builds an in-memory xlsx with one worksheet, each array of strings becoming a row of
        /// inline-string cells. Cell references come from 'A' plus the column index, so rows stop
        /// at 26 columns, and values are inserted without escaping, so they must not contain XML
        /// special characters. Example: rows[1][2] becomes cell C2.
        /// </summary>
        private static byte[] Xlsx(params string[][] rows)
        {
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            const string pkg = "http://schemas.openxmlformats.org/package/2006/relationships";
            var data = string.Concat(rows.Select((r, i) => "<row r=\"" + (i + 1) + "\">" + string.Concat(r.Select((v, j) => "<c r=\"" + (char)('A' + j) + (i + 1) + "\" t=\"inlineStr\"><is><t>" + v + "</t></is></c>")) + "</row>"));
            // Five parts make a readable package: content types, a root relationship to the
            // workbook, the workbook listing one sheet, its relationship to that sheet, and the
            // sheet data.
            var parts = new (string, string)[]
            {
                ("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>"),
                ("_rels/.rels", "<Relationships xmlns=\"" + pkg + "\"><Relationship Id=\"rId1\" Type=\"" + rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>"),
                ("xl/workbook.xml", "<workbook xmlns=\"" + main + "\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"Mau\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>"),
                ("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + pkg + "\"><Relationship Id=\"rId1\" Type=\"" + rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>"),
                ("xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + main + "\"><sheetData>" + data + "</sheetData></worksheet>"),
            };
            var stream = new MemoryStream();
            // leaveOpen true keeps the MemoryStream usable after the archive is disposed; disposal
            // writes the zip's central directory, so ToArray must come after this block.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var (name, xml) in parts)
                {
                    using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                    writer.Write(xml);
                }
            }
            return stream.ToArray();
        }

        [Fact]
        public async Task ExcelImportAddsGeneralTemplatesAndMigrageCodeNumbersThem()
        {
            var client = await _api.SignedIn();
            // A header row, then two rows sharing code MSCT-001, so the later MigrageCode call has
            // duplicates to renumber.
            var sheet = Xlsx(new[] { "Ma", "Ten mau", "Noi dung" }, new[] { "MSCT-001", "E1 " + _s, "n1" }, new[] { "MSCT-001", "E2 " + _s, "n2" });
            var form = new MultipartFormDataContent { { new ByteArrayContent(sheet), "FormFile", "m" + _s + ".xlsx" } };
            // A successful import answers with an empty body.
            Assert.Equal("", await (await client.PostAsync("/api/Template/ImportCsv", form)).Content.ReadAsStringAsync());
            // Imported rows land under the General node, keep their sheet code and put the third
            // column into consultation.
            var general = Find((await _api.Get("/api/Template")).GetProperty("jsonData"), "General").GetProperty("child");
            Assert.Equal("MSCT-001", Find(general, "E2 " + _s).GetProperty("code").GetString());
            var e1 = Find(general, "E1 " + _s).GetProperty("templateId").GetString();
            Assert.Equal("n1", (await _api.Get("/api/Template/" + e1)).GetProperty("jsonData").GetProperty("consultation").GetString());

            // MigrageCode is expected to give the two rows distinct MSCT- codes of three digits
            // each.
            await _api.Get("/api/Template/MigrageCode");
            var list = (await _api.Get("/api/Template/List")).GetProperty("jsonData");
            var codes = new[] { "E1 ", "E2 " }.Select(n => Find(list, n + _s).GetProperty("code").GetString()).ToList();
            Assert.NotEqual(codes[0], codes[1]);
            Assert.All(codes, c => Assert.Matches("^MSCT-\\d{3}$", c));

            // A CSV upload is refused with a plain-text message.
            var csv = new MultipartFormDataContent { { new StringContent("Ma,Ten,ND\nX,Y,Z\n"), "FormFile", "m.csv" } };
            Assert.Equal("The file format is not supported.", await (await client.PostAsync("/api/Template/ImportCsv", csv)).Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Creates a visit for a new patient with a dirty report carrying a diagnose and a read
        /// doctor, and returns that report's id.
        /// </summary>
        private async Task<string> VisitReport()
        {
            var report = new { IsDirty = true, State = 1, ReadDoctor = "6650f1a2b3c4d5e6f7a8b9c0", Diagnose = "Viêm dạ dày mạn" };
            var saved = await _api.NewVisit("PT" + _s, "Bệnh nhân " + _s, "M", 1980, specimensCode: "PT-" + _s, report: report);
            return saved.GetProperty("report").GetProperty("id").GetString();
        }

        [Fact]
        public async Task PrintTemplateFilledFromAReportAndSavedAsPdf()
        {
            var report = await VisitReport();
            // Bracketed placeholders take report fields, {Image1} is a key-image slot, and the i
            // tag carries a data-cke-saved-src attribute that saving is expected to strip.
            var content = "<p>[TenBenhNhan]: [ChanDoan]</p><img alt=\"Image1\" class=\"fimg\" id=\"fimg1\" onclick=\"editImage(this)\" src=\"{Image1}\" style=\"width:400px;height:auto;\"><i data-cke-saved-src=\"{Image2}\">x</i>";
            var added = (await _api.Post("/api/PrintTemplate", new { TemplateName = "In " + _s, Priority = 1, Content = content })).GetProperty("jsonData");
            Assert.DoesNotContain("data-cke-saved-src", added.GetProperty("content").GetString());
            var id = added.GetProperty("id").GetString();
            var other = (await _api.Post("/api/PrintTemplate", new { TemplateName = "In2 " + _s, Priority = 2, Content = "x" })).GetProperty("jsonData").GetProperty("id").GetString();
            // Duplicate print-template names are refused both when adding and when renaming
            // another template.
            Assert.Equal("Tên mẫu in đã tồn tại", Error(await _api.Post("/api/PrintTemplate", new { TemplateName = "In " + _s, Priority = 1, Content = "x" })));
            Assert.Equal("Tên mẫu in đã tồn tại", Error(await _api.Put("/api/PrintTemplate/" + other, new { TemplateName = "In " + _s, Priority = 1, Content = "x" })));
            await _api.Put("/api/PrintTemplate/" + other, new { TemplateName = "In2b " + _s, Priority = 3, Content = "y" });
            Find((await _api.Get("/api/PrintTemplate")).GetProperty("jsonData"), "In2b " + _s);

            // With no key images the whole {Image1} img element is dropped; the expected result
            // shows the name and diagnose substituted and "<i >" where the attribute was removed.
            var filled = (await _api.Post("/api/PrintTemplate/Get", new { ReportId = report, TemplateId = id, KeyImages = new string[0] })).GetProperty("result").GetProperty("jsonData").GetProperty("content").GetString();
            Assert.Equal("<p>Bệnh nhân " + _s + ": Viêm dạ dày mạn</p><i >x</i>", filled);
            // SavePDF returns a path relative to the content root; the file's first four bytes
            // must be the PDF signature.
            var pdf = await _api.Post("/api/PrintTemplate/SavePDF", new { ReportId = report, Html = "<meta charset=\"utf-8\">" + filled });
            var file = Path.Combine(Service<IWebHostEnvironment>().ContentRootPath, pdf.GetProperty("jsonData").GetString());
            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));
            File.Delete(file);
            // The HTML copy sits beside the PDF, with Reports/Html in place of Reports/Pdf and
            // .html in place of .pdf.
            File.Delete(file.Replace(Path.Combine("Reports", "Pdf"), Path.Combine("Reports", "Html")).Replace(".pdf", ".html"));

            Assert.Equal(403, (int)(await (await _api.SignedInWith("pd" + _s, "Bác sĩ đọc")).DeleteAsync("/api/PrintTemplate/" + other)).StatusCode);
            await _api.Delete("/api/PrintTemplate/" + other);
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Delete("/api/PrintTemplate/" + other)));
        }

        [Fact]
        public async Task PrintTemplateEmbedsKeyImagesFromTheirFolder()
        {
            var report = await VisitReport();
            // A report not read yet, with no reading doctor stored.
            Service<IReportRepository>().GetCollection().UpdateOne(r => r.Id == report, Builders<Report>.Update.Unset(r => r.ReadDoctor));
            // The temp folder mirrors FileDirectory/Uploads/KeyImage plus the ImagePath folder.
            var folder = Path.Combine(Path.GetTempPath(), "keyimg" + _s);
            Directory.CreateDirectory(Path.Combine(folder, "Uploads", "KeyImage", "a"));
            File.WriteAllBytes(Path.Combine(folder, "Uploads", "KeyImage", "a", "k_big.jpg"), new byte[] { 1, 2, 3 });
            // The record points to a/k.jpg, yet only k_big.jpg exists; the expected output shows
            // the fill reading that _big variant.
            var key = Service<IKeyImageRepository>().Add(new KeyImages { ImagePath = "a/k.jpg", FileDirectory = folder });
            var template = (await _api.Post("/api/PrintTemplate", new { TemplateName = "Anh " + _s, Priority = 1, Content = "<img src=\"{Image1}\">" })).GetProperty("jsonData").GetProperty("id").GetString();

            var filled = await _api.Post("/api/PrintTemplate/Get", new { ReportId = report, TemplateId = template, KeyImages = new[] { key.Id } });
            // The bytes 1, 2, 3 encode to AQID in base64, inlined as a JPEG data URI.
            Assert.Equal("<img src=\"data:image/jpeg;base64,AQID\">", filled.GetProperty("result").GetProperty("jsonData").GetProperty("content").GetString());
            var wrong = await _api.Post("/api/PrintTemplate/Get", new { ReportId = report, TemplateId = template, KeyImages = new[] { "zz" } });
            // An unparseable key-image id is reported inside result, not at the top level.
            Assert.Equal("KeyImage Id Không hợp lệ!!!", Error(wrong.GetProperty("result")));
            Directory.Delete(folder, true);
        }
    }
}
