using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Models;
using MongoDB.Driver;
using Repository;
using Repository.IRepository;
using StackExchange.Redis;
using Xunit;
using static Utilities.Constants;

namespace DPS.Tests
{
    /// <summary>
    /// One case's path through the laboratory: a visit, grossing into cassettes, tissue processing,
    /// sectioning into slides, a slide tray and the send-out.
    /// </summary>
    [Collection("api")]
    public class LabTests
    {
        private const string OrderTypeId = "665000000000000000000201";
        private readonly ApiFixture _api;

        public LabTests(ApiFixture api)
        {
            _api = api;
        }

        private T Service<T>()
        {
            return _api.Services.GetRequiredService<T>();
        }

        private static async Task<JsonElement> Call(HttpClient client, string url, object body = null)
        {
            return await ApiFixture.Json(body == null ? await client.GetAsync(url) : await client.PostAsJsonAsync(url, body));
        }

        private static async Task<JsonElement> Ok(HttpClient client, string url, object body = null)
        {
            var json = await Call(client, url, body);
            Assert.True(json.GetProperty("isValid").GetBoolean(), url + " " + json);
            return json.GetProperty("jsonData");
        }

        private static string Error(JsonElement json)
        {
            Assert.False(json.GetProperty("isValid").GetBoolean());
            return json.GetProperty("errors")[0].GetProperty("errorMessage").GetString();
        }

        /// <summary>
        /// A visit saved at the desk, then accepted for grossing (accession has no route, so its
        /// outcome is written directly).
        /// </summary>
        private async Task<(string Id, string Code)> NewCase(HttpClient client, string orderTypeId = OrderTypeId)
        {
            string code = "L" + DateTime.Now.Ticks;
            var visit = await Ok(client, "/api/Visit/Save", new
            {
                CaseStudy = new { IsDirty = true, BranchId = "665000000000000000000301", SpecimensCode = code },
                Patient = new { IsDirty = true, PatientsName = "Lab " + code, PatientCode = "P" + code, PatientsSex = "F" },
                Report = new { IsDirty = false }
            });
            string id = visit.GetProperty("casestudy").GetProperty("id").GetString();
            Service<IDatabaseContext>().CaseStudys.UpdateOne(c => c.Id == id, Builders<CaseStudy>.Update
                .Set(c => c.CsStatus, (int)CASESTUDY_STATUS.PHAU_TICH).Set(c => c.PathologyTechnique, PathologyTechnique.HISTOLOGY)
                .Set(c => c.OrderTypeId, orderTypeId).Set(c => c.OBRCode, "0" + code));
            return (id, code);
        }

        /// <summary>
        /// Grossing of the case into as many cassettes as asked, all scanned in; returns their ids.
        /// </summary>
        private async Task<string[]> Grossed(HttpClient client, string caseId, string code, int count)
        {
            var study = new { StudyId = caseId };
            await Ok(client, "/api/Gross/StartGrossing", study);
            var ids = new string[count];
            for (int i = 0; i < count; i++)
            {
                ids[i] = (await Ok(client, "/api/Gross/AddCassette", study)).GetProperty("id").GetString();
            }
            await Ok(client, "/api/Gross/AddDescriptionFile", new { StudyId = caseId, GrossDescription = "mô tả" });
            await Ok(client, "/api/Gross/AddImageFile", new { StudyId = caseId, GrossImageFile = "a.jpg" });
            await Ok(client, "/api/Gross/ConfirmGrossing", study);
            for (int i = 1; i <= count; i++)
            {
                await Ok(client, "/api/Gross/ActivateCassette", new { StudyId = caseId, CassetteCode = code + "." + i });
            }
            await Ok(client, "/api/Gross/FinishGrossing", new { StudyId = caseId, StorageBoxNumber = 7 });
            return ids;
        }

        private async Task<(string SessionId, string BatchId)> Session(HttpClient client, string cassetteId)
        {
            var session = await Ok(client, "/api/TissueProcessing/GetSession/" + cassetteId);
            return (session.GetProperty("sessionId").GetString(), session.GetProperty("cassettes")[0].GetProperty("cassetteBatchId").GetString());
        }

        /// <summary>
        /// Processed, embedded (no route: written directly) and sectioned into two slides each.
        /// </summary>
        private async Task Sectioned(HttpClient client, string caseId, string code, string[] cassetteIds)
        {
            await Ok(client, "/api/TissueProcessing/StartSession", new { CassettesIds = cassetteIds, Offset = 420 });
            var (sessionId, batchId) = await Session(client, cassetteIds[0]);
            await Ok(client, "/api/TissueProcessing/StartTissueProcessing", new { CassetteBatchId = batchId, Mode = 1, CountDownSecond = 60 });
            await Ok(client, "/api/TissueProcessing/CompleteTissueProcessing", new { SessionId = sessionId });
            Service<IDatabaseContext>().Cassettes.UpdateMany(c => c.StudyId == caseId, Builders<Cassette>.Update.Set(c => c.Status, CASESTUDY_STATUS.CASSETTE_BEING_SCANNED));
            for (int i = 0; i < cassetteIds.Length; i++)
            {
                await Ok(client, $"/api/Sectioning/StartSectioning/{caseId}/{cassetteIds[i]}", new { });
                for (int s = 1; s <= 2; s++)
                {
                    await Ok(client, "/api/Sectioning/CreateSlide/" + cassetteIds[i], new { });
                    await Ok(client, "/api/Sectioning/ActivateSlide", new { CassetteId = cassetteIds[i], CassetteSlideCode = $"{code}.{i + 1}.{s}" });
                }
                await Ok(client, "/api/Sectioning/FinishSectioning/" + cassetteIds[i], new { });
            }
        }

        [Fact]
        public async Task GrossingKeepsTheScannedCassettesAndMovesTheCaseOn()
        {
            var client = await _api.SignedIn();
            var (caseId, code) = await NewCase(client);
            var study = new { StudyId = caseId };
            await Ok(client, "/api/Gross/StartGrossing", study);
            for (int i = 0; i < 3; i++)
            {
                await Ok(client, "/api/Gross/AddCassette", study);
            }
            Assert.Equal("Chưa thể xác nhận do thiếu file ghi âm, file ảnh hoặc chưa thêm cassette", Error(await Call(client, "/api/Gross/ConfirmGrossing", study)));
            Assert.Equal("Chỉ có thể xóa cassette cuối cùng", Error(await ApiFixture.Json(await client.DeleteAsync($"/api/Gross/DeleteCassette/{code}.2"))));
            await Ok(client, "/api/Gross/AddDescriptionFile", new { StudyId = caseId, GrossDescription = "mô tả" });
            await Ok(client, "/api/Gross/AddImageFile", new { StudyId = caseId, GrossImageFile = "a.jpg" });
            await Ok(client, "/api/Gross/ChooseDecalcification", study);
            await Ok(client, "/api/Gross/AddDecalcificationCassette", new { StudyId = caseId, CassetteCode = code + ".3" });
            Assert.Equal("Cassette đang chờ khử calci.", Error(await Call(client, "/api/Gross/ActivateCassette", new { StudyId = caseId, CassetteCode = code + ".3" })));
            await Ok(client, "/api/Gross/DisclaimDecalcification", study);
            await Ok(client, "/api/Gross/ConfirmGrossing", study);
            await Ok(client, "/api/Gross/ActivateCassette", new { StudyId = caseId, CassetteCode = code + ".1" });
            await Ok(client, "/api/Gross/ActivateCassette", new { StudyId = caseId, CassetteCode = code + ".2" });
            await Ok(client, "/api/Gross/FinishGrossing", new { StudyId = caseId });

            var cassettes = await Ok(client, "/api/Gross/Cassettes?studyId=" + caseId);
            Assert.Equal(new[] { code + ".1", code + ".2" }, cassettes.EnumerateArray().Select(c => c.GetProperty("code").GetString()).OrderBy(c => c));
            Assert.Equal((int)CASESTUDY_STATUS.CASSETTE_COMPLETE, Service<ICaseStudyRepository>().GetById(caseId).CsStatus);
            Assert.Equal(JsonValueKind.Null, (await Ok(client, "/api/Gross/CurrentStorageBoxNumber")).GetProperty("number").ValueKind);
            Assert.Equal("Không tìm thấy dữ liệu", Error(await Call(client, "/api/Gross/StartGrossing", new { StudyId = "6b1ee1fa2840577203d10000" })));
        }

        [Fact]
        public async Task CassettesAreFoundByCaseAndCode()
        {
            var client = await _api.SignedIn();
            var (caseId, code) = await NewCase(client);
            await Grossed(client, caseId, code, 2);
            Assert.Equal(7, (await Ok(client, "/api/Gross/CurrentStorageBoxNumber")).GetProperty("number").GetInt32());

            var page = await Ok(client, "/api/Cassette/Search", new { CaseStudyId = caseId, status = new[] { (int)CASESTUDY_STATUS.CASSETTE_COMPLETE }, page = 1, pageSize = 1 });
            Assert.Equal(2, page.GetProperty("total").GetInt32());
            Assert.Single(page.GetProperty("data").EnumerateArray());
            var cassette = await Ok(client, "/api/Cassette/GetByCode?code=" + code + ".2");
            Assert.Equal("Mô bệnh học thường quy", cassette.GetProperty("orderTypeName").GetString());
            Assert.Equal(JsonValueKind.Null, (await Ok(client, "/api/Cassette/GetByCode?code=" + code + ".9")).ValueKind);
        }

        [Fact]
        public async Task TissueProcessingSessionHoldsThenProcessesCassettes()
        {
            var client = await _api.SignedIn();
            var (caseId, code) = await NewCase(client);
            var ids = await Grossed(client, caseId, code, 3);

            await Ok(client, "/api/TissueProcessing/StartSession", new { CassettesIds = new[] { ids[0] }, Offset = 420 });
            var conflict = await Ok(client, "/api/TissueProcessing/StartSession", new { CassettesIds = new[] { ids[0] }, Offset = 420 });
            Assert.Equal(code + ".1", conflict.GetProperty("conflictCassetteCode")[0].GetString());
            var (sessionId, batchId) = await Session(client, ids[0]);
            await Ok(client, "/api/TissueProcessing/AssignCassette", new { SessionId = sessionId, CassetteId = ids[1] });
            await Ok(client, "/api/TissueProcessing/AssignCassette", new { SessionId = sessionId, CassetteId = ids[2] });
            await Ok(client, "/api/TissueProcessing/DismissCassette", new { SessionId = sessionId, CassetteId = ids[2] });
            await Ok(client, "/api/TissueProcessing/StartTissueProcessing", new { CassetteBatchId = batchId, Mode = 2, CountDownSecond = 3600 });
            var counting = await Ok(client, "/api/TissueProcessing/GetSession/" + ids[1]);
            Assert.Equal((int)SESSION_STATUS.COUNTING, counting.GetProperty("sessionStatus").GetInt32());
            await Ok(client, "/api/TissueProcessing/CompleteTissueProcessing", new { SessionId = sessionId });
            await Ok(client, "/api/TissueProcessing/StopTissueProcessing", new { SessionId = sessionId });

            var cassettes = Service<ICassetteRepository>().GetByIds(ids.ToList()).ToDictionary(c => c.Id);
            Assert.Equal(CASESTUDY_STATUS.PROCESSED, cassettes[ids[0]].Status);
            Assert.Equal(CASESTUDY_STATUS.PROCESSED, cassettes[ids[1]].Status);
            Assert.Equal(CASESTUDY_STATUS.CASSETTE_COMPLETE, cassettes[ids[2]].Status);
            Assert.Null(cassettes[ids[2]].CurrentUserId);
            Assert.Equal($"Trạng thái của cassette {code}.2 không hợp lệ", Error(await Call(client, "/api/TissueProcessing/StartSession", new { CassettesIds = new[] { ids[1] }, Offset = 420 })));
        }

        [Fact]
        public async Task CancelledSessionFreesItsCassettes()
        {
            var client = await _api.SignedIn();
            var (caseId, code) = await NewCase(client);
            var ids = await Grossed(client, caseId, code, 1);
            await Ok(client, "/api/TissueProcessing/StartSession", new { CassettesIds = ids, Offset = 420 });
            var (sessionId, _) = await Session(client, ids[0]);

            await Ok(client, "/api/TissueProcessing/CancelSession", new { SessionId = sessionId });
            Assert.Equal("Không tìm thấy lô chứa Cassette", Error(await Call(client, "/api/TissueProcessing/GetSession/" + ids[0])));
            Assert.Null(Service<ICassetteRepository>().GetById(ids[0]).CurrentUserId);
            Assert.Equal("Không tìm thấy phiên", Error(await Call(client, "/api/TissueProcessing/CancelSession", new { SessionId = sessionId })));
        }

        [Fact]
        public async Task SectioningKeepsTheScannedSlidesOfTheCase()
        {
            var client = await _api.SignedIn();
            var (caseId, code) = await NewCase(client);
            var ids = await Grossed(client, caseId, code, 1);
            await Sectioned(client, caseId, code, ids);
            var (other, otherCode) = await NewCase(client);
            var otherIds = await Grossed(client, other, otherCode, 1);
            Service<IDatabaseContext>().Cassettes.UpdateMany(c => c.StudyId == other, Builders<Cassette>.Update.Set(c => c.Status, CASESTUDY_STATUS.CASSETTE_BEING_SCANNED));
            await Ok(client, $"/api/Sectioning/StartSectioning/{other}/{otherIds[0]}", new { });
            for (int s = 1; s <= 3; s++)
            {
                await Ok(client, "/api/Sectioning/CreateSlide/" + otherIds[0], new { });
            }
            await Ok(client, "/api/Sectioning/ActivateSlide", new { CassetteId = otherIds[0], CassetteSlideCode = otherCode + ".1.1" });
            await Ok(client, "/api/Sectioning/ActivateSlide", new { CassetteId = otherIds[0], CassetteSlideCode = otherCode + ".1.3" });
            await Ok(client, "/api/Sectioning/DeactivateSlide", new { CassetteId = otherIds[0], CassetteSlideCode = otherCode + ".1.3" });
            Assert.Equal("Không tìm thấy dữ liệu", Error(await Call(client, "/api/Sectioning/ActivateSlide", new { CassetteId = otherIds[0], CassetteSlideCode = code + ".1.1" })));
            await Ok(client, "/api/Sectioning/FinishSectioning/" + otherIds[0], new { });

            var slides = (await Ok(client, "/api/Sectioning/GetCassetteSlides/" + otherIds[0])).GetProperty("cassetteSlides");
            Assert.Equal(otherCode + ".1.1", Assert.Single(slides.EnumerateArray()).GetProperty("code").GetString());
            var found = await Ok(client, "/api/CassetteSlide/Search", new { CaseStudyId = caseId, page = 1, pageSize = 10 });
            Assert.Equal(2, found.GetProperty("total").GetInt32());
            Assert.All(found.GetProperty("data").EnumerateArray(), s => Assert.Equal("Mô bệnh học thường quy", s.GetProperty("orderTypeName").GetString()));
            var slide = await Ok(client, "/api/CassetteSlide/GetByCode?code=" + code + ".1.2");
            Assert.Equal((int)CASESTUDY_STATUS.WAIT_MOVE_TRAY, slide.GetProperty("status").GetInt32());
            var label = await Ok(client, $"/api/Sectioning/SlideLabel/{caseId}/{slide.GetProperty("id").GetString()}");
            Assert.Equal(code + ".1.2", label.GetProperty("slideLabel1").GetString());
            Assert.Equal("Không tìm thấy cassette được quét. Vui lòng thử lại sau!", Error(await Call(client, $"/api/Sectioning/StartSectioning/{caseId}/{ids[0]}", new { })));
        }

        [Fact]
        public async Task CaseGoesOnATrayOnceAllItsCassettesAreMatchedAndIsSentOut()
        {
            var client = await _api.SignedIn();
            var (caseId, code) = await NewCase(client);
            var ids = await Grossed(client, caseId, code, 2);
            await Sectioned(client, caseId, code, ids);

            foreach (var slide in new[] { ".1.1", ".1.2", ".2.1" })
            {
                await Ok(client, "/api/CassetteSlideTray/ActivateSlideByCode", new { Data = code + slide });
            }
            Assert.Equal("Không tìm thấy khay", Error(await Call(client, "/api/CassetteSlideTray?cassetteSlideCode=" + code + ".1.1")));
            await Ok(client, "/api/CassetteSlideTray/ActivateSlideByCode", new { Data = code + ".2.2" });

            var tray = await Ok(client, "/api/CassetteSlideTray?cassetteSlideCode=" + code + ".1.1");
            Assert.Equal("Lab " + code, tray.GetProperty("patientName").GetString());
            var slides = tray.GetProperty("cassettes").EnumerateArray().SelectMany(c => c.GetProperty("cassetteSlides").EnumerateArray()).ToList();
            Assert.Equal(4, slides.Count);
            Assert.All(slides, s => Assert.Equal((int)CASESTUDY_STATUS.ON_TRAY, s.GetProperty("status").GetInt32()));

            await Ok(client, "/api/CassetteSlideTray/SendOutByTrayId", new { Data = tray.GetProperty("id").GetString() });
            var sent = Service<ICassetteSlideRepository>().GetQueryable().Where(s => s.StudyId == caseId).ToList();
            Assert.Equal(4, sent.Count);
            Assert.All(sent, s => Assert.Equal(CASESTUDY_STATUS.READY_STORAGED, s.Status));
            Assert.Equal("Không tìm thấy khay", Error(await Call(client, "/api/CassetteSlideTray/SendOutByTrayId", new { Data = "6b1ee1fa2840577203d10000" })));
        }

        [Fact]
        public async Task OrderTypeNamesAreReadFromRedisUntilEvicted()
        {
            var client = await _api.SignedIn();
            var orderType = new OrderType { Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString(), Name = "Lab " + DateTime.Now.Ticks, Code = "LAB" + DateTime.Now.Ticks };
            var (caseId, _) = await NewCase(client, orderType.Id);
            await Ok(client, "/api/Gross/StartGrossing", new { StudyId = caseId });
            var redis = ConnectionMultiplexer.Connect("127.0.0.1:6379").GetDatabase();
            redis.KeyDelete("AllOrderTypes");

            Assert.Equal(JsonValueKind.Null, (await AddCassetteOrderTypeName(client, caseId)).ValueKind);
            Assert.InRange(redis.KeyTimeToLive("AllOrderTypes").Value.TotalMinutes, 1430, 1440);
            Service<IOrderTypeRepository>().Add(orderType);
            Assert.Equal(JsonValueKind.Null, (await AddCassetteOrderTypeName(client, caseId)).ValueKind);

            Service<IOrderTypeRepository>().ResetCache();
            Assert.Equal(orderType.Name, (await AddCassetteOrderTypeName(client, caseId)).GetString());
        }

        private async Task<JsonElement> AddCassetteOrderTypeName(HttpClient client, string caseId)
        {
            var code = (await Ok(client, "/api/Gross/AddCassette", new { StudyId = caseId })).GetProperty("code").GetString();
            return (await Ok(client, "/api/Cassette/GetByCode?code=" + code)).GetProperty("orderTypeName");
        }
    }
}
