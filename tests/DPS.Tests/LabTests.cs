/*
 * Drives a histology case through the lab API. The stages are visit save, grossing into cassettes,
 * tissue-processing sessions, sectioning into slides, slide trays and send-out, plus the cache
 * that serves order-type names. Steps that have no endpoint are written straight to Mongo through
 * IDatabaseContext, and final states are read from repositories between requests. The helpers
 * chain: NewCase creates and accepts a case, Grossed returns its activated cassettes, and
 * Sectioned processes them into two activated slides each. Each test starts at the stage it needs.
 * Case codes come from DateTime.Now.Ticks; cassette codes follow as code.n and slide codes as
 * code.n.m, both counted from 1.
 */
using System;
using System.Linq;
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
using static DPS.Tests.ApiFixture;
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
        /// <summary>
        /// Order type given to new cases by default; cassettes and slides of such cases are
        /// expected to carry the name "Mô bệnh học thường quy".
        /// </summary>
        private const string OrderTypeId = "665000000000000000000201";
        private readonly ApiFixture _api;

        public LabTests(ApiFixture api)
        {
            _api = api;
        }

        private T Service<T>()
        {
            // Resolves from the root provider without a scope, for direct repository and database
            // access between API calls.
            return _api.Services.GetRequiredService<T>();
        }

        /// <summary>
        /// A visit saved at the desk, then accepted for grossing (accession has no route, so its
        /// outcome is written directly).
        /// </summary>
        private async Task<(string Id, string Code)> NewCase(string orderTypeId = OrderTypeId)
        {
            // Ticks give a new specimen code per call; the patient code, name and OBR code are all
            // derived from it.
            string code = "L" + DateTime.Now.Ticks;
            var visit = await _api.NewVisit("P" + code, "Lab " + code, "F", 0, specimensCode: code);
            string id = visit.GetProperty("casestudy").GetProperty("id").GetString();
            // Writes the case forward to the grossing stage in one update: status PHAU_TICH,
            // histology technique, the chosen order type, and an OBR code of "0" plus the case
            // code.
            Service<IDatabaseContext>().CaseStudys.UpdateOne(c => c.Id == id, Builders<CaseStudy>.Update
                .Set(c => c.CsStatus, (int)CASESTUDY_STATUS.PHAU_TICH).Set(c => c.PathologyTechnique, PathologyTechnique.HISTOLOGY)
                .Set(c => c.OrderTypeId, orderTypeId).Set(c => c.OBRCode, "0" + code));
            return (id, code);
        }

        /// <summary>
        /// Grossing of the case into as many cassettes as asked, all scanned in; returns their ids.
        /// </summary>
        private async Task<string[]> Grossed(string caseId, string code, int count)
        {
            var study = new { StudyId = caseId };
            // Grossing has to be started before cassettes can be added.
            Data(await _api.Post("/api/Gross/StartGrossing", study));
            var ids = new string[count];
            for (int i = 0; i < count; i++)
            {
                // Each call adds the next cassette; the loop below scans them back as code.1 to
                // code.count.
                ids[i] = Data(await _api.Post("/api/Gross/AddCassette", study)).GetProperty("id").GetString();
            }
            // Confirmation is refused until a description file, an image file and at least one
            // cassette exist, as the grossing test shows.
            Data(await _api.Post("/api/Gross/AddDescriptionFile", new { StudyId = caseId, GrossDescription = "mô tả" }));
            Data(await _api.Post("/api/Gross/AddImageFile", new { StudyId = caseId, GrossImageFile = "a.jpg" }));
            Data(await _api.Post("/api/Gross/ConfirmGrossing", study));
            // Loop counts from 1 because cassette codes are 1-based: with count 2, code.1 and
            // code.2 are scanned.
            for (int i = 1; i <= count; i++)
            {
                Data(await _api.Post("/api/Gross/ActivateCassette", new { StudyId = caseId, CassetteCode = code + "." + i }));
            }
            // Box number 7 is what CurrentStorageBoxNumber reports afterwards.
            Data(await _api.Post("/api/Gross/FinishGrossing", new { StudyId = caseId, StorageBoxNumber = 7 }));
            return ids;
        }

        private async Task<(string SessionId, string BatchId)> Session(string cassetteId)
        {
            // A session is looked up through any of its cassettes; the first listed cassette's
            // batch id stands for the session's batch.
            var session = Data(await _api.Get("/api/TissueProcessing/GetSession/" + cassetteId));
            return (session.GetProperty("sessionId").GetString(), session.GetProperty("cassettes")[0].GetProperty("cassetteBatchId").GetString());
        }

        /// <summary>
        /// Processed, embedded (no route: written directly) and sectioned into two slides each.
        /// </summary>
        private async Task Sectioned(string caseId, string code, string[] cassetteIds)
        {
            // All given cassettes go into a single session.
            Data(await _api.Post("/api/TissueProcessing/StartSession", new { CassettesIds = cassetteIds, Offset = 420 }));
            var (sessionId, batchId) = await Session(cassetteIds[0]);
            // Mode 1 with a 60-second countdown, completed right after.
            Data(await _api.Post("/api/TissueProcessing/StartTissueProcessing", new { CassetteBatchId = batchId, Mode = 1, CountDownSecond = 60 }));
            Data(await _api.Post("/api/TissueProcessing/CompleteTissueProcessing", new { SessionId = sessionId }));
            // Cassettes are moved to CASSETTE_BEING_SCANNED in the database, the state
            // StartSectioning looks for.
            Service<IDatabaseContext>().Cassettes.UpdateMany(c => c.StudyId == caseId, Builders<Cassette>.Update.Set(c => c.Status, CASESTUDY_STATUS.CASSETTE_BEING_SCANNED));
            for (int i = 0; i < cassetteIds.Length; i++)
            {
                // Sectioning runs per cassette; two slides are created and activated as code.i.s,
                // so the second slide of cassette 2 is code.2.2.
                Data(await _api.Post($"/api/Sectioning/StartSectioning/{caseId}/{cassetteIds[i]}", new { }));
                for (int s = 1; s <= 2; s++)
                {
                    Data(await _api.Post("/api/Sectioning/CreateSlide/" + cassetteIds[i], new { }));
                    Data(await _api.Post("/api/Sectioning/ActivateSlide", new { CassetteId = cassetteIds[i], CassetteSlideCode = $"{code}.{i + 1}.{s}" }));
                }
                Data(await _api.Post("/api/Sectioning/FinishSectioning/" + cassetteIds[i], new { }));
            }
        }

        [Fact]
        public async Task GrossingKeepsTheScannedCassettesAndMovesTheCaseOn()
        {
            var (caseId, code) = await NewCase();
            var study = new { StudyId = caseId };
            Data(await _api.Post("/api/Gross/StartGrossing", study));
            // Four AddCassette calls run concurrently, and each must still come back valid.
            foreach (var added in await Task.WhenAll(Enumerable.Range(0, 4).Select(i => _api.Post("/api/Gross/AddCassette", study))))
            {
                Data(added);
            }
            // Confirming with cassettes but without description or image is refused.
            Assert.Equal("Chưa thể xác nhận do thiếu file ghi âm, file ảnh hoặc chưa thêm cassette", Error(await _api.Post("/api/Gross/ConfirmGrossing", study)));
            // Only the last cassette may be deleted, so deleting .2 out of four fails.
            Assert.Equal("Chỉ có thể xóa cassette cuối cùng", Error(await _api.Delete($"/api/Gross/DeleteCassette/{code}.2")));
            Data(await _api.Post("/api/Gross/AddDescriptionFile", new { StudyId = caseId, GrossDescription = "mô tả" }));
            Data(await _api.Post("/api/Gross/AddImageFile", new { StudyId = caseId, GrossImageFile = "a.jpg" }));
            // Decalcification is chosen and cassette .3 is put under it, so scanning .3 is then
            // refused while it waits.
            Data(await _api.Post("/api/Gross/ChooseDecalcification", study));
            Data(await _api.Post("/api/Gross/AddDecalcificationCassette", new { StudyId = caseId, CassetteCode = code + ".3" }));
            Assert.Equal("Cassette đang chờ khử calci.", Error(await _api.Post("/api/Gross/ActivateCassette", new { StudyId = caseId, CassetteCode = code + ".3" })));
            // Disclaiming drops the earlier choice; a new choice then takes .4 instead of .3.
            Data(await _api.Post("/api/Gross/DisclaimDecalcification", study));
            Data(await _api.Post("/api/Gross/ChooseDecalcification", study));
            Data(await _api.Post("/api/Gross/AddDecalcificationCassette", new { StudyId = caseId, CassetteCode = code + ".4" }));
            // Confirmation answers with cassetteCodes listing all four cassettes.
            Assert.Equal(4, Data(await _api.Post("/api/Gross/ConfirmDecalcification", study)).GetProperty("cassetteCodes").GetArrayLength());
            // Only .1 and .2 are scanned, concurrently.
            foreach (var scanned in await Task.WhenAll(new[] { ".1", ".2" }.Select(c => _api.Post("/api/Gross/ActivateCassette", new { StudyId = caseId, CassetteCode = code + c }))))
            {
                Data(scanned);
            }
            Data(await _api.Post("/api/Gross/FinishGrossing", new { StudyId = caseId }));

            var cassettes = Data(await _api.Get("/api/Gross/Cassettes?studyId=" + caseId));
            // After finishing, .1, .2 and .4 remain; .3, neither scanned nor under
            // decalcification, is gone.
            Assert.Equal(new[] { code + ".1", code + ".2", code + ".4" }, cassettes.EnumerateArray().Select(c => c.GetProperty("code").GetString()).OrderBy(c => c));
            // Cassette .4 stays in DANG_KHU_CALCI while the case moves on to CASSETTE_COMPLETE.
            Assert.Equal(CASESTUDY_STATUS.DANG_KHU_CALCI, Service<ICassetteRepository>().GetByCode(code + ".4").Status);
            Assert.Equal((int)CASESTUDY_STATUS.CASSETTE_COMPLETE, Service<ICaseStudyRepository>().GetById(caseId).CsStatus);
            // FinishGrossing was sent without a box number, and the current number reads as null.
            Assert.Equal(JsonValueKind.Null, Data(await _api.Get("/api/Gross/CurrentStorageBoxNumber")).GetProperty("number").ValueKind);
            // An unknown study id gives a not-found error.
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Post("/api/Gross/StartGrossing", new { StudyId = "6b1ee1fa2840577203d10000" })));
        }

        [Fact]
        public async Task CassettesAreFoundByCaseAndCode()
        {
            var (caseId, code) = await NewCase();
            await Grossed(caseId, code, 2);
            // The box number sent at FinishGrossing comes back as the current one.
            Assert.Equal(7, Data(await _api.Get("/api/Gross/CurrentStorageBoxNumber")).GetProperty("number").GetInt32());

            // With pageSize 1 the page holds one item, while total still counts both matching
            // cassettes.
            var page = Data(await _api.Post("/api/Cassette/Search", new { CaseStudyId = caseId, status = new[] { (int)CASESTUDY_STATUS.CASSETTE_COMPLETE }, page = 1, pageSize = 1 }));
            Assert.Equal(2, page.GetProperty("total").GetInt32());
            Assert.Single(page.GetProperty("data").EnumerateArray());
            var cassette = Data(await _api.Get("/api/Cassette/GetByCode?code=" + code + ".2"));
            Assert.Equal("Mô bệnh học thường quy", cassette.GetProperty("orderTypeName").GetString());
            // An unknown code is still valid, with a null jsonData rather than an error.
            Assert.Equal(JsonValueKind.Null, Data(await _api.Get("/api/Cassette/GetByCode?code=" + code + ".9")).ValueKind);
        }

        [Fact]
        public async Task TissueProcessingSessionHoldsThenProcessesCassettes()
        {
            var (caseId, code) = await NewCase();
            var ids = await Grossed(caseId, code, 3);

            Data(await _api.Post("/api/TissueProcessing/StartSession", new { CassettesIds = new[] { ids[0] }, Offset = 420 }));
            // Starting a session for a cassette that is already held is not an error; the answer
            // lists that cassette's code under conflictCassetteCode.
            var conflict = Data(await _api.Post("/api/TissueProcessing/StartSession", new { CassettesIds = new[] { ids[0] }, Offset = 420 }));
            Assert.Equal(code + ".1", conflict.GetProperty("conflictCassetteCode")[0].GetString());
            var (sessionId, batchId) = await Session(ids[0]);
            // Cassettes 2 and 3 join the session, and 3 is dismissed, leaving 1 and 2 to be
            // processed.
            Data(await _api.Post("/api/TissueProcessing/AssignCassette", new { SessionId = sessionId, CassetteId = ids[1] }));
            Data(await _api.Post("/api/TissueProcessing/AssignCassette", new { SessionId = sessionId, CassetteId = ids[2] }));
            Data(await _api.Post("/api/TissueProcessing/DismissCassette", new { SessionId = sessionId, CassetteId = ids[2] }));
            // Mode 2 with a one-hour countdown; any cassette of the session then reports COUNTING.
            Data(await _api.Post("/api/TissueProcessing/StartTissueProcessing", new { CassetteBatchId = batchId, Mode = 2, CountDownSecond = 3600 }));
            var counting = Data(await _api.Get("/api/TissueProcessing/GetSession/" + ids[1]));
            Assert.Equal((int)SESSION_STATUS.COUNTING, counting.GetProperty("sessionStatus").GetInt32());
            Data(await _api.Post("/api/TissueProcessing/CompleteTissueProcessing", new { SessionId = sessionId }));
            // Stop after Complete still comes back valid.
            Data(await _api.Post("/api/TissueProcessing/StopTissueProcessing", new { SessionId = sessionId }));

            var cassettes = Service<ICassetteRepository>().GetByIds(ids.ToList()).ToDictionary(c => c.Id);
            Assert.Equal(CASESTUDY_STATUS.PROCESSED, cassettes[ids[0]].Status);
            Assert.Equal(CASESTUDY_STATUS.PROCESSED, cassettes[ids[1]].Status);
            // The dismissed cassette is back at CASSETTE_COMPLETE with no CurrentUserId, while the
            // processed ones are refused for a new session.
            Assert.Equal(CASESTUDY_STATUS.CASSETTE_COMPLETE, cassettes[ids[2]].Status);
            Assert.Null(cassettes[ids[2]].CurrentUserId);
            Assert.Equal($"Trạng thái của cassette {code}.2 không hợp lệ", Error(await _api.Post("/api/TissueProcessing/StartSession", new { CassettesIds = new[] { ids[1] }, Offset = 420 })));

            // A second batch the same day takes the next number.
            Data(await _api.Post("/api/TissueProcessing/StartSession", new { CassettesIds = new[] { ids[2] }, Offset = 420 }));
            var batches = Service<ICassetteBatchRepository>().GetByIds(new[] { batchId, (await Session(ids[2])).BatchId }.ToList());
            // The two batches have different codes.
            Assert.Equal(2, batches.Select(b => b.Code).Distinct().Count());
        }

        [Fact]
        public async Task CancelledSessionFreesItsCassettes()
        {
            var (caseId, code) = await NewCase();
            var ids = await Grossed(caseId, code, 1);
            Data(await _api.Post("/api/TissueProcessing/StartSession", new { CassettesIds = ids, Offset = 420 }));
            var (sessionId, _) = await Session(ids[0]);

            // Cancelling removes the session: lookup through its cassette then fails.
            Data(await _api.Post("/api/TissueProcessing/CancelSession", new { SessionId = sessionId }));
            Assert.Equal("Không tìm thấy lô chứa Cassette", Error(await _api.Get("/api/TissueProcessing/GetSession/" + ids[0])));
            // Cancelling clears CurrentUserId on the session's cassette, and a second cancel of
            // the same session fails.
            Assert.Null(Service<ICassetteRepository>().GetById(ids[0]).CurrentUserId);
            Assert.Equal("Không tìm thấy phiên", Error(await _api.Post("/api/TissueProcessing/CancelSession", new { SessionId = sessionId })));
        }

        [Fact]
        public async Task SectioningKeepsTheScannedSlidesOfTheCase()
        {
            var (caseId, code) = await NewCase();
            var ids = await Grossed(caseId, code, 1);
            await Sectioned(caseId, code, ids);
            var (other, otherCode) = await NewCase();
            var otherIds = await Grossed(other, otherCode, 1);
            // The second case's cassette skips processing and is set straight to the scanned
            // state.
            Service<IDatabaseContext>().Cassettes.UpdateMany(c => c.StudyId == other, Builders<Cassette>.Update.Set(c => c.Status, CASESTUDY_STATUS.CASSETTE_BEING_SCANNED));
            Data(await _api.Post($"/api/Sectioning/StartSectioning/{other}/{otherIds[0]}", new { }));
            // Three slides are created concurrently.
            foreach (var created in await Task.WhenAll(Enumerable.Range(1, 3).Select(s => _api.Post("/api/Sectioning/CreateSlide/" + otherIds[0], new { }))))
            {
                Data(created);
            }
            // Finishing is refused while the created slides are not yet activated.
            Assert.Equal("Chưa thể hoàn thành do chưa thêm lam kính", Error(await _api.Post("/api/Sectioning/FinishSectioning/" + otherIds[0], new { })));
            foreach (var scanned in await Task.WhenAll(new[] { ".1.1", ".1.2", ".1.3" }.Select(s => _api.Post("/api/Sectioning/ActivateSlide", new { CassetteId = otherIds[0], CassetteSlideCode = otherCode + s }))))
            {
                Data(scanned);
            }
            // Sectioning can be started again on the same cassette after its slides are activated.
            Data(await _api.Post($"/api/Sectioning/StartSectioning/{other}/{otherIds[0]}", new { }));
            var active = Data(await _api.Post("/api/Sectioning/DeactivateSlide", new { CassetteId = otherIds[0], CassetteSlideCode = otherCode + ".1.3" }));
            // Deactivating .1.3 leaves .1.1 and .1.2 as the active codes.
            Assert.Equal(new[] { otherCode + ".1.1", otherCode + ".1.2" }, active.GetProperty("activeCassetteSlideCodes").EnumerateArray().Select(c => c.GetString()).OrderBy(c => c));
            // A slide code of the first case is not found under this cassette.
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Post("/api/Sectioning/ActivateSlide", new { CassetteId = otherIds[0], CassetteSlideCode = code + ".1.1" })));
            // A user with no roles gets 403 on activate, deactivate and finish.
            var noRole = await _api.SignedInWith("labnr" + DateTime.Now.Ticks);
            foreach (var route in new[] { "ActivateSlide", "DeactivateSlide", "FinishSectioning/" + otherIds[0] })
            {
                Assert.Equal(403, (int)(await noRole.PostAsJsonAsync("/api/Sectioning/" + route, new { CassetteId = otherIds[0], CassetteSlideCode = otherCode + ".1.1" })).StatusCode);
            }
            // Finishing keeps only the active slides, so .1.3 is not listed afterwards.
            Data(await _api.Post("/api/Sectioning/FinishSectioning/" + otherIds[0], new { }));

            var slides = Data(await _api.Get("/api/Sectioning/GetCassetteSlides/" + otherIds[0])).GetProperty("cassetteSlides");
            Assert.Equal(new[] { otherCode + ".1.1", otherCode + ".1.2" }, slides.EnumerateArray().Select(s => s.GetProperty("code").GetString()).OrderBy(c => c));
            var found = Data(await _api.Post("/api/CassetteSlide/Search", new { CaseStudyId = caseId, page = 1, pageSize = 10 }));
            Assert.Equal(2, found.GetProperty("total").GetInt32());
            Assert.All(found.GetProperty("data").EnumerateArray(), s => Assert.Equal("Mô bệnh học thường quy", s.GetProperty("orderTypeName").GetString()));
            var slide = Data(await _api.Get("/api/CassetteSlide/GetByCode?code=" + code + ".1.2"));
            // Finished slides wait to be moved onto a tray.
            Assert.Equal((int)CASESTUDY_STATUS.WAIT_MOVE_TRAY, slide.GetProperty("status").GetInt32());
            var label = Data(await _api.Get($"/api/Sectioning/SlideLabel/{caseId}/{slide.GetProperty("id").GetString()}"));
            // The label's first field is the slide code.
            Assert.Equal(code + ".1.2", label.GetProperty("slideLabel1").GetString());
            // The first case's cassette has left the scanned state, so sectioning cannot start on
            // it again.
            Assert.Equal("Không tìm thấy cassette được quét. Vui lòng thử lại sau!", Error(await _api.Post($"/api/Sectioning/StartSectioning/{caseId}/{ids[0]}", new { })));
        }

        [Fact]
        public async Task CaseGoesOnATrayOnceAllItsCassettesAreMatchedAndIsSentOut()
        {
            var (caseId, code) = await NewCase();
            var ids = await Grossed(caseId, code, 2);
            await Sectioned(caseId, code, ids);

            // Three of the case's four slides are activated, and no tray exists yet.
            foreach (var slide in new[] { ".1.1", ".1.2", ".2.1" })
            {
                Data(await _api.Post("/api/CassetteSlideTray/ActivateSlideByCode", new { Data = code + slide }));
            }
            Assert.Equal("Không tìm thấy khay", Error(await _api.Get("/api/CassetteSlideTray?cassetteSlideCode=" + code + ".1.1")));
            Data(await _api.Post("/api/CassetteSlideTray/ActivateSlideByCode", new { Data = code + ".2.2" }));

            // The tray is found by any of its slide codes and carries the patient name saved with
            // the visit.
            var tray = Data(await _api.Get("/api/CassetteSlideTray?cassetteSlideCode=" + code + ".1.1"));
            Assert.Equal("Lab " + code, tray.GetProperty("patientName").GetString());
            var slides = tray.GetProperty("cassettes").EnumerateArray().SelectMany(c => c.GetProperty("cassetteSlides").EnumerateArray()).ToList();
            Assert.Equal(4, slides.Count);
            // All four slides of both cassettes are ON_TRAY.
            Assert.All(slides, s => Assert.Equal((int)CASESTUDY_STATUS.ON_TRAY, s.GetProperty("status").GetInt32()));

            // Send-out moves every slide of the case to READY_STORAGED.
            Data(await _api.Post("/api/CassetteSlideTray/SendOutByTrayId", new { Data = tray.GetProperty("id").GetString() }));
            var sent = Service<ICassetteSlideRepository>().GetQueryable().Where(s => s.StudyId == caseId).ToList();
            Assert.Equal(4, sent.Count);
            Assert.All(sent, s => Assert.Equal(CASESTUDY_STATUS.READY_STORAGED, s.Status));
            // After send-out, the tray lookup reports the slide states as invalid.
            Assert.Equal("Lỗi dữ liệu. Trạng thái của các lam kính không hợp lệ", Error(await _api.Get("/api/CassetteSlideTray?cassetteSlideCode=" + code + ".1.1")));
            // An unknown tray id gives a not-found error.
            Assert.Equal("Không tìm thấy khay", Error(await _api.Post("/api/CassetteSlideTray/SendOutByTrayId", new { Data = "6b1ee1fa2840577203d10000" })));
        }

        [Fact]
        public async Task AnElectronMicroscopyCaseLeavesAWaitingHistologyCaseQueued()
        {
            var (em, emCode) = await NewCase();
            // Turns this case into electron microscopy with OBR code "0A" plus its code before
            // grossing.
            Service<IDatabaseContext>().CaseStudys.UpdateOne(c => c.Id == em, Builders<CaseStudy>.Update
                .Set(c => c.PathologyTechnique, PathologyTechnique.ELECTRON_MICROSCOPY).Set(c => c.OBRCode, "0A" + emCode));
            var emIds = await Grossed(em, emCode, 1);
            await Sectioned(em, emCode, emIds);
            var (caseId, code) = await NewCase();
            var ids = await Grossed(caseId, code, 2);
            await Sectioned(caseId, code, ids);

            // Half of the histology case's slides and all of the electron microscopy case's slides
            // are activated, interleaved.
            foreach (var slide in new[] { code + ".1.1", code + ".1.2", emCode + ".1.1", emCode + ".1.2" })
            {
                Data(await _api.Post("/api/CassetteSlideTray/ActivateSlideByCode", new { Data = slide }));
            }
            // The histology case is then queued on the histology wait-tray record.
            var queue = Service<ICassetteSlideWaitTrayRepository>().GetQueryable().First(t => t.pathologyTechnique == PathologyTechnique.HISTOLOGY);
            Assert.Contains(queue.caseStudiesOnWaitTray, c => c.Id == caseId);

            // Activating the remaining two slides puts every histology slide of the case ON_TRAY,
            // despite the other technique's slides in between.
            Data(await _api.Post("/api/CassetteSlideTray/ActivateSlideByCode", new { Data = code + ".2.1" }));
            Data(await _api.Post("/api/CassetteSlideTray/ActivateSlideByCode", new { Data = code + ".2.2" }));
            Assert.All(Service<ICassetteSlideRepository>().GetQueryable().Where(s => s.StudyId == caseId).ToList(), s => Assert.Equal(CASESTUDY_STATUS.ON_TRAY, s.Status));
        }

        [Fact]
        public async Task OrderTypeNamesAreReadFromRedisUntilEvicted()
        {
            // New order type with unique name and code, not yet stored.
            var orderType = new OrderType { Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString(), Name = "Lab " + DateTime.Now.Ticks, Code = "LAB" + DateTime.Now.Ticks };
            // The case points at the unstored order type, so its name can only come from the cache
            // or the store.
            var (caseId, _) = await NewCase(orderType.Id);
            Data(await _api.Post("/api/Gross/StartGrossing", new { StudyId = caseId }));
            var redis = ConnectionMultiplexer.Connect("127.0.0.1:6379").GetDatabase();
            // Deleting the key makes the next read rebuild the cache from the store, which lacks
            // the new type.
            redis.KeyDelete("AllOrderTypes");

            // The name is null, and the rebuilt key has a time-to-live of 1430 to 1440 minutes,
            // that is just under 24 hours.
            Assert.Equal(JsonValueKind.Null, (await AddCassetteOrderTypeName(caseId)).ValueKind);
            Assert.InRange(redis.KeyTimeToLive("AllOrderTypes").Value.TotalMinutes, 1430, 1440);
            // Adding the type to the store leaves the cached list as it was, so the name stays
            // null.
            Service<IOrderTypeRepository>().Add(orderType);
            Assert.Equal(JsonValueKind.Null, (await AddCassetteOrderTypeName(caseId)).ValueKind);

            // ResetCache clears the cached list, and the next read picks up the stored name.
            Service<IOrderTypeRepository>().ResetCache();
            Assert.Equal(orderType.Name, (await AddCassetteOrderTypeName(caseId)).GetString());
        }

        private async Task<JsonElement> AddCassetteOrderTypeName(string caseId)
        {
            // Each call adds a new cassette to the case and reads it back by its code.
            var code = Data(await _api.Post("/api/Gross/AddCassette", new { StudyId = caseId })).GetProperty("code").GetString();
            return Data(await _api.Get("/api/Cassette/GetByCode?code=" + code)).GetProperty("orderTypeName");
        }
    }
}
