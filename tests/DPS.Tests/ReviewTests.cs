/*
 * Drives the annotation, labeling, key image and report routes end to end through the shared API
 * fixture. It checks each result both over HTTP and by reading the database straight through a
 * service scope. Each test builds its own visit with a unique code and inserts slides and key
 * images directly, so tests do not see each other's data. Tests that change shared state, such as
 * the system config, the thread culture or the host settings, restore it in a finally block or use
 * a separate host.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Models;
using MongoDB.Bson;
using MongoDB.Driver;
using Repository;
using Xunit;
using static DPS.Tests.ApiFixture;

namespace DPS.Tests
{
    /// <summary>
    /// Annotations, key images and reports (J18, J19, J21). Slides and key images come from the
    /// scanner and the viewer, not from a route of this API, so they are written to the database.
    /// </summary>
    [Collection("api")]
    public class ReviewTests
    {
        private readonly ApiFixture _api;

        public ReviewTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Takes the last ten hex characters of a fresh ObjectId, which include its incrementing
        /// counter, so calls in one run give different codes.
        /// </summary>
        private static string Unique() => ObjectId.GenerateNewId().ToString().Substring(14);

        /// <summary>
        /// Creates a visit with unique patient and visit codes and returns the id of the case study
        /// that the visit response carries.
        /// </summary>
        private async Task<string> NewCaseStudy()
        {
            var u = Unique();
            return (await _api.NewVisit("P" + u, "Review " + u, "1", 1980, visitCode: "V" + u)).GetProperty("casestudy").GetProperty("id").GetString();
        }

        /// <summary>
        /// Inserts the slide straight into the Slides collection in its own scope and returns the
        /// id the insert filled in. Height is fixed at 1000; a null width is used to build a slide
        /// that upload rejects.
        /// </summary>
        private string NewSlide(string caseStudyId, int? width = 2000)
        {
            using var scope = _api.Services.CreateScope();
            var slide = new Slides { CaseStudyId = caseStudyId, SlideCode = "SL" + Unique(), Width = width, Height = 1000 };
            scope.ServiceProvider.GetRequiredService<IDatabaseContext>().Slides.InsertOne(slide);
            return slide.Id;
        }

        /// <summary>
        /// Pairs the flat coordinates into points, so (2, 5, 7, 1) gives (2,5) and (7,1); an odd
        /// trailing value is dropped by the integer division. The UUID doubles as the label.
        /// </summary>
        private static object Polygon(string slideId, string uuid, params double[] xy) => new
        {
            SlideId = slideId, UUID = uuid, Type = "4", Label = uuid,
            Points = Enumerable.Range(0, xy.Length / 2).Select(i => new { X = xy[2 * i], Y = xy[2 * i + 1] })
        };

        /// <summary>
        /// Creates a share link for the case study and keeps only its last path segment, which the
        /// token routes take.
        /// </summary>
        private async Task<string> Share(string caseStudyId) =>
            Data(await _api.Post("/api/SharedCasestudy", new { CasestudyId = caseStudyId, Time = 4 })).GetProperty("link").GetString().Split('/').Last();

        [Fact]
        public async Task AnnotationsAreSavedSyncedByUuidAndLogged()
        {
            var caseStudyId = await NewCaseStudy();
            var slideId = NewSlide(caseStudyId);

            // The two points span X 2 to 7, so the stored bounding box has maxX 7.
            var a = Data(await _api.Post("/api/Annotation/Save", Polygon(slideId, "a", 2, 5, 7, 1)));
            Assert.Equal(7, a.GetProperty("maxX").GetDouble());
            // A second save with the same UUID must update the first record rather than add one,
            // so both ids match.
            var again = Data(await _api.Post("/api/Annotation/Save", Polygon(slideId, "a", 20, 50, 70, 10)));
            Assert.Equal(a.GetProperty("id").GetString(), again.GetProperty("id").GetString());

            // UpdateBySlide takes the list as a JSON string, and the slide's set must be replaced
            // by it: "a" is absent from the list and must disappear.
            var list = JsonSerializer.Serialize(new[] { Polygon(slideId, "b", 100, 100, 120, 130) });
            Data(await _api.Post("/api/Annotation/UpdateBySlide", new { slideId, listAnnotation = list }));
            var stored = Data(await _api.Get("/api/Annotation/Slide/" + slideId));
            var b = Assert.Single(stored.EnumerateArray());
            Assert.Equal("b", b.GetProperty("uuid").GetString());
            // b's points run from Y 100 to 130, so maxY is 130.
            Assert.Equal(130, b.GetProperty("maxY").GetDouble());
            Assert.Single(Data(await _api.Get("/api/Annotation/Slide/" + slideId + "?keyword=b")).EnumerateArray());

            // b's box is X 100–120 and Y 100–130; a query ending at 99 misses it, while X 110–200
            // and Y 0–101 overlaps it by one unit of Y.
            var hits = Data(await _api.Post("/api/Annotation/SlideAndBoundary/" + slideId, new { MinX = 0, MinY = 0, MaxX = 99, MaxY = 99 }));
            Assert.Empty(hits.EnumerateArray());
            hits = Data(await _api.Post("/api/Annotation/SlideAndBoundary/" + slideId, new { MinX = 110, MinY = 0, MaxX = 200, MaxY = 101 }));
            Assert.Single(hits.EnumerateArray());

            // a share link reads the annotations of its own case study's slides only
            var anonymous = _api.CreateClient();
            var token = await Share(caseStudyId);
            // A slide of a different case study, used to check that the token cannot reach beyond
            // its own case.
            var other = NewSlide(await NewCaseStudy());
            Assert.Single(Data(await _api.Get($"/api/Annotation/GetByToken?Token={token}&Id={slideId}", anonymous)).EnumerateArray());
            Assert.Equal("Không tồn tại ca khám", Error(await _api.Get($"/api/Annotation/GetByToken?Token={token}&Id={other}", anonymous)));
            var all = new { MinX = 0, MinY = 0, MaxX = 200, MaxY = 200 };
            Assert.Single(Data(await _api.Post($"/api/Annotation/SlideAndBoundaryByToken/{token}/{slideId}", all, anonymous)).EnumerateArray());
            Assert.Equal("Không tồn tại ca khám", Error(await _api.Post($"/api/Annotation/SlideAndBoundaryByToken/{token}/{other}", all, anonymous)));

            // Deleting needs a signed-in user; the client without credentials gets 401 before
            // anything is removed.
            Assert.Equal(401, (int)(await anonymous.DeleteAsync("/api/Annotation/" + b.GetProperty("id").GetString())).StatusCode);
            Data(await _api.Delete("/api/Annotation/" + b.GetProperty("id").GetString()));
            Assert.Empty(Data(await _api.Get("/api/Annotation/Slide/" + slideId)).EnumerateArray());
            // The case-study listing must agree with the slide listing once the only annotation is
            // gone.
            Assert.Empty(Data(await _api.Get("/api/Annotation/Casestudy/" + caseStudyId)).EnumerateArray());
            // A second delete of the same id must report not found rather than succeed.
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Delete("/api/Annotation/" + b.GetProperty("id").GetString())));

            var logs = Data(await _api.Get("/api/Log/Annotation/" + slideId));
            // The log comes back newest first: the delete, two updates, then the creation of "a",
            // which is why index 3 carries a's id.
            Assert.Equal(new[] { "Xóa annotation", "Cập nhật annotation", "Cập nhật annotation", "Tạo annotation" },
                logs.EnumerateArray().Select(l => l.GetProperty("info").GetString()));
            Assert.Equal(a.GetProperty("id").GetString(), logs[3].GetProperty("annotationId").GetString());
            Assert.Equal(401, (int)(await anonymous.GetAsync("/api/Log/Annotation/" + slideId)).StatusCode);
            Assert.Equal(401, (int)(await anonymous.GetAsync("/api/Log/Casestudy/" + caseStudyId)).StatusCode);
        }

        [Fact]
        public async Task LabelsApprovedOnEverySlideApproveTheSlidesAndTheCaseStudy()
        {
            // The current config is kept as fetched so the finally block can post it back
            // unchanged.
            var config = Data(await _api.Get("/api/SystemConfig"));
            var changed = JsonSerializer.Deserialize<Dictionary<string, object>>(config.GetRawText());
            // Labeling mode 2 needs approvals from two users, so the single signed-in user alone
            // must not approve the case study.
            changed["supportLabelingModule"] = true;
            changed["labelingMode"] = 2;
            try
            {
                Data(await _api.Post("/api/SystemConfig", changed));
                var caseStudyId = await NewCaseStudy();
                var first = NewSlide(caseStudyId);
                var second = NewSlide(caseStudyId);
                // Opening the labeled view registers the signed-in user as the case study's only
                // labeling user.
                Data(await _api.Get("/api/Annotation/Labeled/" + caseStudyId));
                var userId = Assert.Single(CaseStudy(caseStudyId).LabeledUsers);
                Assert.Equal(401, (int)(await _api.CreateClient().GetAsync($"/api/Annotation/UnApprove/{second}/{userId}")).StatusCode);

                // approved again after an unapprove, the user counts once of the two users needed
                foreach (var step in new[] { "Approve/" + first, "Approve/" + second, "UnApprove/" + second, "Approve/" + second })
                {
                    Data(await _api.Get($"/api/Annotation/{step}/{userId}"));
                }
                Assert.Equal(new[] { userId }, CaseStudy(caseStudyId).LabeledApproveUsers);
                Assert.NotEqual(Utilities.Constants.LabelStatus.Approved, CaseStudy(caseStudyId).LabelStatus);

                // Switching to mode 1, where one approving user is enough, and then unapproving
                // and approving again makes the server reevaluate the status under the new mode.
                changed["labelingMode"] = 1;
                Data(await _api.Post("/api/SystemConfig", changed));
                Data(await _api.Get($"/api/Annotation/UnApprove/{first}/{userId}"));
                Data(await _api.Get($"/api/Annotation/Approve/{first}/{userId}"));
                Assert.Equal(Utilities.Constants.LabelStatus.Approved, CaseStudy(caseStudyId).LabelStatus);
                using var scope = _api.Services.CreateScope();
                var slides = scope.ServiceProvider.GetRequiredService<IDatabaseContext>().Slides.Find(s => s.CaseStudyId == caseStudyId).ToList();
                // The approval must reach every slide of the case study as well as the case study
                // itself.
                Assert.All(slides, s => Assert.Equal(Utilities.Constants.LabelStatus.Approved, s.LabelStatus));
            }
            finally
            {
                Data(await _api.Post("/api/SystemConfig", config));
            }
        }

        [Fact]
        public async Task UploadScalesAsapPolygonsToTheSlideAndExportWritesThemBack()
        {
            var client = await _api.SignedIn();
            var caseStudyId = await NewCaseStudy();
            var slideId = NewSlide(caseStudyId);
            // One annotation with two points, given in dot-decimal, including the fractional
            // 400.5.
            const string xml = "<ASAP_Annotations><Annotations><Annotation Name=\"U\" Color=\"#F4FA58\"><Coordinates>"
                + "<Coordinate Order=\"0\" X=\"200\" Y=\"100\" /><Coordinate Order=\"1\" X=\"400.5\" Y=\"300\" /></Coordinates></Annotation></Annotations></ASAP_Annotations>";
            // Builds a new form on each call, since the upload is posted twice with different
            // slide ids.
            MultipartFormDataContent Form(string id) => new MultipartFormDataContent
            {
                { new StringContent(id), "SlideId" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes(xml)), "FormFile", "a.xml" }
            };

            // the file's dot-decimal coordinates read the same whatever the server's culture
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            // vi-VN uses a comma as decimal separator, so reading 400.5 with the current culture
            // would go wrong; the old default is restored in finally so later tests keep their
            // culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("vi-VN");
            try
            {
                // The returned value is the number of annotations imported.
                Assert.Equal(1, Data(await _api.Post("/api/Annotation/Upload", Form(slideId))).GetInt32());
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = culture;
            }
            var anno = Data(await _api.Get("/api/Annotation/Slide/" + slideId))[0];
            // The stored coordinates are half of those in the file: X 400.5 becomes 200.25 and Y
            // 100 becomes 50.
            Assert.Equal(200.25, anno.GetProperty("maxX").GetDouble());
            Assert.Equal(50, anno.GetProperty("minY").GetDouble());
            // A slide with no width cannot be used to scale the coordinates, so the upload is
            // refused.
            Assert.Equal("Slide không hợp lệ", Error(await _api.Post("/api/Annotation/Upload", Form(NewSlide(caseStudyId, null)))));

            // Export posts through the signed-in client and reads the raw file text rather than a
            // JSON envelope.
            var file = await client.PostAsJsonAsync("/api/Annotation/Export", new { SlideId = slideId });
            var export = await file.Content.ReadAsStringAsync();
            Assert.Contains("<Annotation Name=\"U\" Type=\"Polygon\" PartOfGroup=\"None\" Color=\"#F4FA58\">", export);
            // The export writes the stored, already scaled values back (200.25, 150) and adds Type
            // and PartOfGroup attributes that the uploaded file lacked.
            Assert.Contains("<Coordinate Order=\"1\" X=\"200.25\" Y=\"150\"", export);
        }

        [Fact]
        public async Task KeyImageFilesAreServedFromTheFileDirectory()
        {
            var client = await _api.SignedIn();
            var caseStudyId = await NewCaseStudy();
            var slideId = NewSlide(caseStudyId);
            var key = new KeyImages { Title = "K" + Unique(), SlideId = slideId, CasestudyId = caseStudyId, x = 100, y = 100, w = 50 };
            key.SetNewId();
            // The image path is relative and sits under the KeyImage upload folder of whichever
            // directory the key image records.
            key.ImagePath = "review/" + key.Id + ".jpg";
            using (var scope = _api.Services.CreateScope())
            {
                // Saved under another directory than the one configured now.
                var directory = Path.Combine(scope.ServiceProvider.GetRequiredService<IOptions<AppSettings>>().Value.FileDirectory, "saved");
                // Storing a directory different from the configured one checks that the server
                // serves files from the key image's own FileDirectory.
                key.FileDirectory = directory;
                var folder = Path.Combine(directory, "Uploads", "KeyImage", "review");
                Directory.CreateDirectory(folder);
                // The plain, big and clean variants get distinct contents so each route can be
                // shown to serve its own file.
                foreach (var part in new[] { "", "_big", "_clean2x" })
                {
                    File.WriteAllText(Path.Combine(folder, key.Id + part + ".jpg"), "jpg" + part);
                }
                scope.ServiceProvider.GetRequiredService<IDatabaseContext>().KeyImages.InsertOne(key);
                // A print entry links the key image to the report printout, so deleting the key
                // image can be shown to remove it as well.
                scope.ServiceProvider.GetRequiredService<IDatabaseContext>().PrintKeyImage.InsertOne(new PrintKeyImage { CaseStudyId = caseStudyId, KeyImageId = key.Id });
            }

            Assert.Equal("jpg", await client.GetStringAsync("/api/KeyImage/Image/" + key.Id));
            Assert.Equal("jpg_big", await client.GetStringAsync("/api/KeyImage/BigImage/" + key.Id));
            Assert.Equal("jpg_clean2x", await client.GetStringAsync("/api/KeyImage/CleanImage/" + key.Id));
            // The title search must find exactly the one key image, since the title carries a
            // unique suffix.
            var found = Data(await _api.Post("/api/KeyImage/ImageTitle", new { title = key.Title }));
            Assert.Equal(key.Id, Assert.Single(found.EnumerateArray()).GetProperty("id").GetString());

            // a share link reads the key images of its own case study only
            var anonymous = _api.CreateClient();
            var token = await Share(caseStudyId);
            var otherCase = await NewCaseStudy();
            Assert.Single(Data(await _api.Get($"/api/KeyImage/Slide/Share/{token}/{slideId}", anonymous)).EnumerateArray());
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Get($"/api/KeyImage/Slide/Share/{token}/{NewSlide(otherCase)}", anonymous)));
            // The case-study route reads the token from a ShareToken header instead of the path.
            anonymous.DefaultRequestHeaders.Add("ShareToken", token);
            Assert.Single(Data(await _api.Get("/api/KeyImage/Casestudy/" + caseStudyId, anonymous)).EnumerateArray());
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Get("/api/KeyImage/Casestudy/" + otherCase, anonymous)));

            Data(await _api.Delete("/api/KeyImage/" + key.Id));
            Assert.Empty(Data(await _api.Get("/api/KeyImage/Casestudy/" + caseStudyId)).EnumerateArray());
            using (var scope = _api.Services.CreateScope())
            {
                // Deleting the key image must also remove its print entry.
                Assert.Empty(scope.ServiceProvider.GetRequiredService<IDatabaseContext>().PrintKeyImage.Find(p => p.KeyImageId == key.Id).ToList());
            }
            // The case study log is newest first, so the delete is entry 0.
            Assert.Equal("Xóa Key Image", Data(await _api.Get("/api/Log/Casestudy/" + caseStudyId))[0].GetProperty("info").GetString());
        }

        [Fact]
        public async Task ReportIsLockedWhileReadApprovedIntoTheConclusionAndUnapproved()
        {
            var caseStudyId = await NewCaseStudy();
            var id = Data(await _api.Post("/api/Report", new { CaseStudyId = caseStudyId, Consultation = "c" })).GetProperty("id").GetString();

            // Saving the report puts it into state 2.
            var saved = Data(await _api.Post("/api/Report/Read/" + id, new { Diagnose = "<p>Carcinoma</p>" }));
            Assert.Equal(2, saved.GetProperty("state").GetInt32());
            Assert.Equal(1, Data(await _api.Get("/api/Report/Check/" + id)).GetInt32());
            Data(await _api.Get("/api/Report/Reading/" + id));
            // While the report is held for reading, approving it is refused, even for the user who
            // holds it.
            Assert.Equal("Báo cáo đang được BS jdoe chỉnh sửa.", Error(await _api.Get("/api/Report/Approving/" + id)));
            // Held by another doctor, the lock is neither overwritten by a save nor dropped by a discard.
            void LockedBy(string username)
            {
                using var scope = _api.Services.CreateScope();
                scope.ServiceProvider.GetRequiredService<IDatabaseContext>().Reports.UpdateOne(r => r.Id == id, Builders<Report>.Update.Set(r => r.Using, username));
            }
            LockedBy("other");
            Assert.Equal("Báo cáo đang được BS other chỉnh sửa.", Error(await _api.Post("/api/Report/Read/" + id, new { Diagnose = "x" })));
            Assert.Equal("Báo cáo đang được BS other chỉnh sửa.", Error(await _api.Get("/api/Report/Discard/" + id)));
            LockedBy("jdoe");
            // Once the lock is back with the signed-in user, discard releases it and the report
            // stays in its saved state 2.
            Assert.Equal(2, Data(await _api.Get("/api/Report/Discard/" + id)).GetProperty("state").GetInt32());

            Data(await _api.Get("/api/Report/Approving/" + id));
            var approved = Data(await _api.Post("/api/Report/ApproveReport/" + id, new { Diagnose = "<p>Carcinoma</p>", MicrobodyDescribe = "m" }));
            // Approval moves the report to state 4.
            Assert.Equal(4, approved.GetProperty("state").GetInt32());
            // A report already approved cannot be approved a second time.
            Assert.Equal("Báo cáo đã duyệt", Error(await _api.Post("/api/Report/ApproveReport/" + id, new { })));
            var log = Data(await _api.Get("/api/Log/Report/" + id))[0];
            Assert.Equal("Duyệt báo cáo", log.GetProperty("info").GetString());
            Assert.Equal("m", log.GetProperty("microbodyDescribe").GetString());
            // The conclusion gets the diagnosis with its HTML tags removed and "; " appended.
            Assert.Equal("Carcinoma; ", CaseStudy(caseStudyId).Conclusion);

            // Unapproving returns the report to state 2 and empties the conclusion it had written.
            Assert.Equal(2, Data(await _api.Get("/api/Report/UnApprove/" + id)).GetProperty("state").GetInt32());
            Assert.Equal("", CaseStudy(caseStudyId).Conclusion);
            // A fresh ObjectId matches no report, so this reaches the not-found branch.
            Assert.Equal("Không tồn tại báo cáo", Error(await _api.Get("/api/Report/UnApprove/" + ObjectId.GenerateNewId())));
        }

        [Fact]
        public async Task DraftIsStoredAndANeverSavedReportIsDeletedOnDiscard()
        {
            var caseStudyId = await NewCaseStudy();
            var id = Data(await _api.Post("/api/Report", new { CaseStudyId = caseStudyId })).GetProperty("id").GetString();

            // The draft is stored apart from the report, under the report's id.
            Data(await _api.Put("/api/DraftReport/Report/" + id, new { Diagnose = "draft" }));
            Assert.Equal("draft", Data(await _api.Get("/api/DraftReport/" + id)).GetProperty("diagnose").GetString());

            Data(await _api.Get("/api/Report/Discard/" + id));
            // The report was never saved, so discarding it deletes it instead of only dropping the
            // lock, and the case study falls back to state 0.
            Assert.Empty(Data(await _api.Get("/api/Report/CaseStudy/" + caseStudyId)).EnumerateArray());
            Assert.Equal(0, CaseStudy(caseStudyId).State);
        }

        [Fact]
        public async Task ApprovalOfAHisCaseSendsTheResultAsOruR01()
        {
            var client = await _api.SignedIn();
            var obr = "OBR" + Unique();
            // A case study made through the HIS route, so it carries an OBR id and a system code.
            var caseStudyId = Data(await _api.Post("/api/CaseStudyOBRForHis/AddCS", new
            {
                Id = obr, PatientCode = "H" + obr, PatientName = "His " + obr, PatientYOB = 1975, PatientSex = 0, SystemCode = "HIS"
            })).GetProperty("id").GetString();

            // The HIS: it hands the message to this API's own receiving side and answers its ACK.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            using var his = new HttpListener();
            his.Prefixes.Add($"http://127.0.0.1:{port}/");
            his.Start();
            string oru = null;
            // The fake HIS answers one request: it decodes the base64 message into the HL7 text,
            // passes the same body to this API's result receiving route, and returns that response
            // as its acknowledgement.
            var answered = Task.Run(async () =>
            {
                var context = await his.GetContextAsync();
                var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                oru = Encoding.UTF8.GetString(Convert.FromBase64String(JsonDocument.Parse(body).RootElement.GetProperty("message").GetString()));
                var ack = await client.PostAsync("/api/UpdateResult", new StringContent(body, Encoding.UTF8, "application/json"));
                var bytes = await ack.Content.ReadAsByteArrayAsync();
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            });

            // A second host whose settings turn on result returning and point the result URL at
            // the listener; the shared host's settings stay as they were.
            using var withHis = _api.WithWebHostBuilder(b => b.ConfigureServices(s => s.PostConfigure<AppSettings>(o =>
            {
                o.IsReturnResult = true;
                o.HodoResultUrl = $"http://127.0.0.1:{port}/";
            })));
            var hisClient = withHis.CreateClient();
            // The new host's client carries the signed-in user's token, since it gets none of its
            // own.
            hisClient.DefaultRequestHeaders.Authorization = client.DefaultRequestHeaders.Authorization;
            var id = Data(await _api.Post("/api/Report", new { CaseStudyId = caseStudyId }, hisClient)).GetProperty("id").GetString();
            Data(await _api.Post("/api/Report/ApproveReport/" + id, new { Diagnose = "d", MicrobodyDescribe = "<p>a &amp; b</p>" }, hisClient));
            // Waits at most ten seconds for the fake HIS; if it has not answered, WaitAsync throws
            // and the test fails.
            await answered.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.StartsWith("MSH|^~\\&|DPS|", oru);
            Assert.Contains("ORU^R01^ORU_R01", oru);
            Assert.Contains($"OBR|1|{obr}|{id}|", oru);
            // The '&' of the description is sent with the HL7 escape \T\, after its HTML tags and
            // entity are stripped.
            Assert.Contains("|22635-7^Mô tả vi thể^LN||a \\T\\ b|", oru);
            using var scope = _api.Services.CreateScope();
            var report = scope.ServiceProvider.GetRequiredService<IDatabaseContext>().Reports.Find(r => r.Id == id).Single();
            // The same description is stored as plain text with the entity decoded.
            Assert.Equal("a & b", report.MicrobodyDescribe);
        }

        /// <summary>
        /// Reads the case study straight from the database; Single throws if the id is missing.
        /// </summary>
        private CaseStudy CaseStudy(string id)
        {
            using var scope = _api.Services.CreateScope();
            return scope.ServiceProvider.GetRequiredService<IDatabaseContext>().CaseStudys.Find(c => c.Id == id).Single();
        }
    }
}
