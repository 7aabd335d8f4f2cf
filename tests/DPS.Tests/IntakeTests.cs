/*
 * Tests patient intake end to end through the shared fixture. It covers patient add, update,
 * lookup and search, and the desk's combined visit save. It also covers HL7 orders, patient
 * updates and results posted by a HIS, JSON case-study feeds, and time-limited share links. HL7
 * messages are built as carriage-return-joined segments and base64-encoded into a JSON body;
 * acknowledgements are decoded back to text for string checks. Each test instance draws an
 * eight-character suffix that goes into every patient, visit and order code, so runs against the
 * same database do not clash on unique codes. Case studies created by orders are read straight
 * from the repository by OBR code.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Models;
using Repository;
using Repository.IRepository;
using Xunit;
using static DPS.Tests.ApiFixture;

namespace DPS.Tests
{
    /// <summary>
    /// Intake: patients (J9), visits (J10), HIS orders over HL7 v2.7 (J11), shared case studies (J12).
    /// </summary>
    [Collection("api")]
    public class IntakeTests
    {
        /// <summary>
        /// Same id as the fixture's main branch; the visit test expects its name to come back as
        /// the case study's branchName.
        /// </summary>
        private const string Branch = "665000000000000000000301";
        private readonly ApiFixture _api;
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own suffix: the
        /// first 8 hex characters of a GUID, upper-cased.
        /// </summary>
        private readonly string _s = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();

        public IntakeTests(ApiFixture api)
        {
            _api = api;
        }

        private static object Hl7(params string[] segments)
        {
            // HL7 v2 separates segments with a carriage return; the message is UTF-8 encoded so
            // the Vietnamese text survives the base64 step.
            return new { message = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join("\r", segments))) };
        }

        private static string Ack(JsonElement base64)
        {
            // Turns a JSON string holding a base64 acknowledgement back into HL7 text.
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.GetString()));
        }

        /// <summary>
        /// Posts directly rather than through the envelope helpers and returns the raw response
        /// text, so callers can search error acknowledgements as well as successful ones.
        /// </summary>
        private async Task<string> Order(HttpClient client, params string[] segments)
        {
            var response = await client.PostAsJsonAsync("/api/ProcessOrder", Hl7(segments));
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// The control id is "M" plus the suffix, so an acknowledgement can be matched by looking
        /// for MSA|AA|M followed by the suffix; the version field is 2.7.
        /// </summary>
        private string Msh(string type) => "MSH|^~\\&|HIS|BVA|DPS|CYRETRO|20241112083000||" + type + "|M" + _s + "|P|2.7";

        /// <summary>
        /// PID-3 is "BN" plus the suffix, so orders and ADT updates within one test refer to the
        /// same patient; PID-5 carries the given name and PID-8 the sex.
        /// </summary>
        private string Pid(string name) => "PID|1||BN" + _s + "^^^BVA^PI||" + name + "||19800315|M|||12 Lê Lợi^^Hà Nội";

        private CaseStudy ByObr(string code)
        {
            using var scope = _api.Services.CreateScope();
            // Each lookup resolves the repository in its own scope and returns the case study
            // whose OBR code matches, so tests assert on stored fields directly.
            return scope.ServiceProvider.GetRequiredService<ICaseStudyRepository>().GetByOBRCode(code);
        }

        [Fact]
        public async Task PatientAddCheckCodeUpdateSearch()
        {
            var patient = new { PatientCode = "PC" + _s, PatientsName = "Nguyễn Văn " + _s, PatientsSex = "1", YOB = 1980, PhoneNo = "0912345678" };
            // The added patient comes back with its name stripped of diacritics and upper-cased,
            // so "Nguyễn Văn " plus the suffix becomes "NGUYEN VAN " plus the suffix.
            var added = await _api.Post("/api/Patient/true", patient);
            Assert.True(added.GetProperty("isValid").GetBoolean());
            Assert.Equal("NGUYEN VAN " + _s, added.GetProperty("jsonData").GetProperty("patientsUnsignedName").GetString());
            string id = added.GetProperty("jsonData").GetProperty("id").GetString();

            // A second patient with the same code is refused; jsonData then lists the clashing
            // fields, and the type of the first one names the patient-code field.
            var duplicate = await _api.Post("/api/Patient/true", new { PatientCode = "PC" + _s, PatientsName = "Khác", PatientsSex = "0", YOB = 1990 });
            Assert.False(duplicate.GetProperty("isValid").GetBoolean());
            Assert.Equal("Mã bệnh nhân", duplicate.GetProperty("jsonData")[0].GetProperty("type").GetString());
            var badPhone = await _api.Post("/api/Patient/false", new { PatientCode = "PX" + _s, PatientsName = "X", PatientsSex = "0", YOB = 1990, PhoneNo = "abc" });
            Assert.Equal("Giá trị số điện thoại nhập vào chưa hợp lệ", Error(badPhone));

            // Update by id keeps the code but changes the name, sex and year of birth.
            var updated = await _api.Put("/api/Patient/" + id, new { PatientCode = "PC" + _s, PatientsName = "Trần Thị " + _s, PatientsSex = "0", YOB = 1981 });
            Assert.True(updated.GetProperty("isValid").GetBoolean());
            // The code is sent lower-cased and still finds the patient, so the lookup ignores
            // case.
            var byCode = await _api.Get("/api/Patient/Code/pc" + _s.ToLower());
            Assert.Equal("Trần Thị " + _s, byCode.GetProperty("jsonData").EnumerateArray().Single().GetProperty("patientsName").GetString());
            // A keyword without diacritics finds the renamed patient, and exactly one patient
            // matches because the suffix is unique.
            var found = await _api.Post("/api/Patient/Search", new { Keyword = "tran thi " + _s.ToLower(), Take = 10, Skip = 0 });
            Assert.Equal(id, found.GetProperty("jsonData").EnumerateArray().Single().GetProperty("id").GetString());
            // An id that matches no patient gives an envelope error with status 200, not an HTTP
            // error.
            var missing = await _api.Put("/api/Patient/000000000000000000000001", new { PatientCode = "P", PatientsName = "P", PatientsSex = "0", YOB = 1 });
            Assert.Equal("Không tìm thấy bệnh nhân", Error(missing));
        }

        [Fact]
        public async Task VisitSavesPatientCaseStudyAndReport()
        {
            // Local builder, so the same visit can be posted with an unknown branch, with the real
            // branch, and again unchanged for the duplicate check.
            object Visit(string branch) => new
            {
                CaseStudy = new { IsDirty = true, BranchId = branch, VisitCode = "V" + _s, BodyPart = "Dạ dày" },
                Patient = new { IsDirty = true, PatientCode = "VP" + _s, PatientsName = "Lê Văn " + _s, PatientsSex = "1", YOB = 1975 },
                Report = new { IsDirty = true, Consultation = "Viêm dạ dày", State = 1 }
            };
            // An unknown branch id is refused with an error.
            var unknownBranch = await _api.Post("/api/Visit/Save", Visit("000000000000000000000001"));
            Assert.Equal("Không tồn tại chi nhánh", Error(unknownBranch));

            // One save returns casestudy, patient and report linked by id: the case study points
            // at the new patient and the report points at the case study.
            var saved = (await _api.Post("/api/Visit/Save", Visit(Branch))).GetProperty("jsonData");
            var cs = saved.GetProperty("casestudy");
            Assert.Equal(saved.GetProperty("patient").GetProperty("id").GetString(), cs.GetProperty("patientId").GetString());
            Assert.Equal("Chi nhánh chính", cs.GetProperty("branchName").GetString());
            // conclusionUnsigned is the report's consultation without diacritics, so "Viêm dạ dày"
            // becomes "Viem da day".
            Assert.Equal("Viem da day", cs.GetProperty("conclusionUnsigned").GetString());
            Assert.Equal(cs.GetProperty("id").GetString(), saved.GetProperty("report").GetProperty("caseStudyId").GetString());
            var byCode = await _api.Get("/api/Patient/Code/VP" + _s);
            // The patient lookup by code carries the case's latest conclusion.
            Assert.Equal("Viêm dạ dày", byCode.GetProperty("jsonData")[0].GetProperty("conclusion").GetString());

            // Saved again by its ids while no reading doctor is set.
            Data(await _api.Post("/api/Visit/Save", new
            {
                CaseStudy = new { Id = cs.GetProperty("id").GetString(), IsDirty = true, BranchId = Branch, VisitCode = "V" + _s },
                Patient = new { Id = saved.GetProperty("patient").GetProperty("id").GetString(), IsDirty = false, PatientCode = "VP" + _s, PatientsName = "Lê Văn " + _s, PatientsSex = "1" },
                Report = new { Id = saved.GetProperty("report").GetProperty("id").GetString(), IsDirty = true, Consultation = "Viêm mạn", State = 1 }
            }));
            // The report that was sent with its id is updated in place: the first report on the
            // case study now has the new consultation.
            Assert.Equal("Viêm mạn", Data(await _api.Get("/api/Report/CaseStudy/" + cs.GetProperty("id").GetString()))[0].GetProperty("consultation").GetString());
            // A report without an id on the saved case study is added beside the first.
            Data(await _api.Post("/api/Visit/Save", new
            {
                CaseStudy = new { Id = cs.GetProperty("id").GetString(), IsDirty = true, BranchId = Branch, VisitCode = "V" + _s },
                Patient = new { Id = saved.GetProperty("patient").GetProperty("id").GetString(), IsDirty = false, PatientCode = "VP" + _s, PatientsName = "Lê Văn " + _s, PatientsSex = "1" },
                Report = new { IsDirty = true, Consultation = "Viêm cấp", State = 1 }
            }));
            // After the id-less report is saved, the case study holds two reports.
            Assert.Equal(2, Data(await _api.Get("/api/Report/CaseStudy/" + cs.GetProperty("id").GetString())).GetArrayLength());

            // The same patient again without its id is a duplicate by name and year of birth.
            var again = await _api.Post("/api/Visit/Save", Visit(Branch));
            Assert.False(again.GetProperty("isValid").GetBoolean());
        }

        [Fact]
        public async Task HisOrderOfTwoObrThenPatientUpdateAndResult()
        {
            // Plain client without a bearer token; these HIS endpoints answer it here.
            var client = _api.CreateClient();
            // One OMI^O23 message carries two ORC/OBR pairs for one patient, and each OBR becomes
            // its own case study. From the first OBR, the part of field 4 after ^ becomes
            // ModalityName and field 7 becomes ModalityTime. Field 13 becomes ClinicalDiagnosis,
            // field 15 SourceHospital, and the part of field 16 after ^ ModalityDoctor.
            string ack = await Order(client, Msh("OMI^O23^OMI_O23"), Pid("Hoàng Văn " + _s), "PV1|1|I|NGOAI^P201^G05",
                "IN1|1|DN40101||||||||||20240101|20251231",
                "ORC|NW|ORC1" + _s, "OBR|1|OBR1" + _s + "||GPB01^Sinh thiết dạ dày|||20241112080000||||||Viêm loét||BV A|BS01^Trần",
                "ORC|NW|ORC2" + _s, "OBR|2|OBR2" + _s + "||GPB02^Sinh thiết đại tràng|||20241112081000||||||Polyp");
            Assert.Contains("MSA|AA|M" + _s, ack);
            var first = ByObr("OBR1" + _s);
            var second = ByObr("OBR2" + _s);
            Assert.Equal(first.PatientId, second.PatientId);
            // The timestamp has no offset, and the stored ModalityTime equals the same wall-clock
            // time after ToLocalTime.
            Assert.Equal(("Sinh thiết dạ dày", "Trần", "Viêm loét", "BV A", new DateTime(2024, 11, 12, 8, 0, 0)),
                (first.ModalityName, first.ModalityDoctor, first.ClinicalDiagnosis, first.SourceHospital, first.ModalityTime.Value.ToLocalTime()));
            Assert.Equal("Polyp", second.ClinicalDiagnosis);

            // An ADT^A08 with the same PID-3 renames the patient, and the new name is copied onto
            // the existing case study's PatientName.
            var adt = await _api.Post("/api/UpdatePatient", Hl7(Msh("ADT^A08"), "EVN|A08", Pid("Hoàng Sửa " + _s), "PV1|1|O|NGOAI^P305"), client);
            Assert.Contains("MSA|AA|M" + _s, Ack(adt));
            Assert.Equal("Hoàng Sửa " + _s, ByObr("OBR2" + _s).PatientName);
            // An ADT for an unknown patient code still comes back as a JSON string holding an
            // acknowledgement that names the missing code.
            var unknown = await _api.Post("/api/UpdatePatient", Hl7(Msh("ADT^A01"), "PID|1||X" + _s + "||X||19900101|F", "PV1|1|O"), client);
            Assert.Contains("Không tìm thấy bệnh nhân có mã X" + _s, Ack(unknown));

            // A report is created on the first case study and approved before the ORU result is
            // sent, so the result updates an approved report.
            string reportId = (await _api.Post("/api/Report", new { CaseStudyId = first.Id })).GetProperty("jsonData").GetProperty("id").GetString();
            await _api.Post("/api/Report/ApproveReport/" + reportId, new { Consultation = "Tạm" });
            // The ORU^R01 addresses the report by OBR-2 code and OBR-3 report id. The PRT segments
            // give the participants, and each OBX carries one LOINC-coded section. The HL7 escape
            // \T\ is decoded to "&", as the later assertion on microbodyDescribe shows.
            var result = await _api.Post("/api/UpdateResult", Hl7(Msh("ORU^R01^ORU_R01"), "OBR|1|OBR1" + _s + "|" + reportId,
                "PRT||||AI|BS001^John Doe", "PRT||||PI|BS001^John Doe", "OBX|1|CWE|22635-7^Mô tả vi thể^LN||Niêm mạc viêm \\T\\ phù nề", "OBX|2|CWE|34574-4^Hội chẩn^LN||Viêm mạn"), client);
            // UpdateResult wraps the base64 acknowledgement in a data property instead of
            // returning a bare string.
            Assert.Contains("MSA|AA\rERR|||^0||^0||Cập nhật thành công", Ack(result.GetProperty("data")));
            var report = (await _api.Get("/api/Report/CaseStudy/" + first.Id)).GetProperty("jsonData")[0];
            Assert.Equal(("Niêm mạc viêm & phù nề", "Viêm mạn"), (report.GetProperty("microbodyDescribe").GetString(), report.GetProperty("consultation").GetString()));

            // Without participants the HIS's default doctor reads and its default technician approves.
            using var scope = _api.Services.CreateScope();
            var technician = scope.ServiceProvider.GetRequiredService<IUsersRepository>().Add(new User { Username = "kt" + _s }).Id;
            // A derived factory with the new user's id post-configured as DefaultHISTechnicianId;
            // it is disposed with the test, and the shared fixture keeps its own settings.
            using var his = _api.WithWebHostBuilder(b => b.ConfigureServices(s => s.PostConfigure<AppSettings>(o => o.DefaultHISTechnicianId = technician)));
            await _api.Post("/api/UpdateResult", Hl7(Msh("ORU^R01^ORU_R01"), "OBR|1|OBR1" + _s + "|" + reportId, "OBX|1|CWE|34574-4^Hội chẩn^LN||Viêm mạn"), his.CreateClient());
            var stored = scope.ServiceProvider.GetRequiredService<IReportRepository>().GetById(reportId);
            // With no PRT segments, ReadDoctor becomes the fixed id asserted here and
            // ApproveDoctor the technician injected above.
            Assert.Equal(("6650f1a2b3c4d5e6f7a8b9c0", technician), (stored.ReadDoctor, stored.ApproveDoctor));
        }

        [Fact]
        public async Task HisOrderErrorsCancelAndReorder()
        {
            var client = _api.CreateClient();
            // The same order is sent three times: to create it, to hit the duplicate check, and to
            // reorder after it is cancelled.
            string[] order = { Msh("OMI^O23"), Pid("Vũ " + _s), "PV1|1|O", "ORC|NW|ORC3" + _s, "OBR|1|OBR3" + _s + "||^Sinh thiết|||20241112" };
            Assert.Contains("MSA|AA", await Order(client, order));
            // Resending an OBR code that is already stored is answered with an error
            // acknowledgement instead of a second case study.
            Assert.Contains("Chỉ định với mã đầu vào đã có trong cơ sở dữ liệu", await Order(client, order));
            // A birth date that is no date (31 February) is stored as none, not as today.
            Assert.Contains("MSA|AA", await Order(client, Msh("OMI^O23"), "PID|1||BD" + _s + "^^^BVA^PI||Ngày Sai||19800231|M", "PV1|1|O", "ORC|NW|ORC6" + _s, "OBR|1|OBR6" + _s + "||^Sinh thiết|||20241112"));
            var badDob = (await _api.Get("/api/Patient/Code/BD" + _s)).GetProperty("jsonData")[0];
            // When PID-7 is not a real date, yob falls back to 1900 and dob is null.
            Assert.Equal((1900, JsonValueKind.Null), (badDob.GetProperty("yob").GetInt32(), badDob.GetProperty("dob").ValueKind));
            // An empty OBR-2 gives an ERR segment with code 101 naming OBRCode as the missing
            // parameter.
            Assert.Contains("ERR|||^101||^1||Thiếu parameter: OBRCode", await Order(client, Msh("OMI^O23"), Pid("Vũ " + _s), "PV1|1|O", "ORC|NW|ORC4" + _s, "OBR|1|||^Thiếu mã"));
            // A cancel (ORC|CA) for an OBR code that was never ordered is refused with a message
            // naming that code.
            Assert.Contains("Không tồn tại chỉ định có mã: NONE" + _s, await Order(client, Msh("OMI^O23"), "ORC|CA", "OBR|1|NONE" + _s));

            Assert.Contains("MSA|AA", await Order(client, Msh("OMI^O23"), "ORC|CA", "OBR|1|OBR3" + _s));
            // A cancelled case study keeps its record with CsStatus -1.
            Assert.Equal(-1, ByObr("OBR3" + _s).CsStatus);
            // ORC|SS is a status query; the reply echoes ORC|SS and the OBR code.
            Assert.Contains("ORC|SS\rOBR||OBR3" + _s, await Order(client, Msh("OMI^O23"), "ORC|SS", "OBR|1|OBR3" + _s));
            // A new order with the code of a cancelled one brings that case study back.
            Assert.Contains("MSA|AA", await Order(client, order));
            // The reorder sets CsStatus back from -1 to 0 on the same case study.
            Assert.Equal(0, ByObr("OBR3" + _s).CsStatus);

            // JSON feed: a case study with a HIS patient id and code creates a local patient,
            // found afterwards by that code, and the answer points at it.
            var json = await _api.Post("/api/CaseStudyForHis/AddCS", new { Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString(), PatientId = "HIS-" + _s, PatientCode = "HJ" + _s, PatientName = "Json " + _s, PatientYOB = 1970, PatientSex = 1 }, client);
            string patientId = (await _api.Get("/api/Patient/Code/HJ" + _s)).GetProperty("jsonData")[0].GetProperty("id").GetString();
            Assert.Equal(patientId, json.GetProperty("jsonData").GetProperty("patientId").GetString());
            var hisPatient = await _api.Put("/api/Patient/" + patientId, new { PatientCode = "HJ" + _s, PatientsName = "Sửa", PatientsSex = "0", YOB = 1970 });
            // A patient created from the HIS feed cannot be edited through the patient API.
            Assert.Equal("Không thể cập nhật bệnh nhân từ HIS", Error(hisPatient));
            var obr = await _api.Post("/api/CaseStudyOBRForHis/AddCS", new { Id = "OBRJ" + _s, PatientCode = "HJ" + _s, PatientName = "Json " + _s, PatientYOB = 1970, PatientSex = 1 }, client);
            // The OBR-keyed feed with the same patient code reuses the patient made by the first
            // feed.
            Assert.Equal(json.GetProperty("jsonData").GetProperty("patientId").GetString(), obr.GetProperty("jsonData").GetProperty("patientId").GetString());
        }

        [Fact]
        public async Task ShareReadByTokenAndHeaderThenRevoke()
        {
            // An order creates the case study, so the test has an id to share.
            await Order(_api.CreateClient(), Msh("OMI^O23"), Pid("Chia Sẻ " + _s), "PV1|1|O", "ORC|NW|ORC5" + _s, "OBR|1|OBR5" + _s + "||^Sinh thiết|||20241112");
            string csId = ByObr("OBR5" + _s).Id;
            // Time 5 is refused; -1 and 4 are accepted below.
            var bad = await _api.Post("/api/SharedCasestudy", new { CasestudyId = csId, Time = 5 });
            Assert.Equal("Tham số không hợp lệ", Error(bad));
            await _api.Post("/api/SharedCasestudy", new { CasestudyId = csId, Time = -1 });
            var shared = await _api.Post("/api/SharedCasestudy", new { CasestudyId = csId, Time = 4, HideInfo = true });
            // The share token is the last path segment of the returned link.
            string token = shared.GetProperty("jsonData").GetProperty("link").GetString().Split('/').Last();
            // Both shares are listed for the case study, so a second share is added beside the
            // first rather than replacing it.
            Assert.Equal(2, (await _api.Get("/api/SharedCasestudy/CaseStudy/" + csId)).GetProperty("jsonData").GetArrayLength());

            var anonymous = _api.CreateClient();
            // Reading by token works on a client with no bearer token.
            var read = (await _api.Get("/api/SharedCasestudy/" + token, anonymous)).GetProperty("jsonData");
            // With HideInfo the patient id comes back as the constant asserted here, and the name
            // is masked: it still starts with 'C' but no longer holds the suffix.
            Assert.Equal(("000000000000000000000000", 'C'), (read.GetProperty("patientId").GetString(), read.GetProperty("patientsName").GetString()[0]));
            Assert.DoesNotContain(_s, read.GetProperty("patientsName").GetString());
            // Without a bearer token or a ShareToken header, the report route answers 401.
            Assert.Equal(401, (int)(await anonymous.GetAsync("/api/Report/CaseStudy/" + csId)).StatusCode);
            anonymous.DefaultRequestHeaders.Add("ShareToken", token);
            // The ShareToken header alone opens the report route for the shared case study.
            Assert.Equal(200, (int)(await anonymous.GetAsync("/api/Report/CaseStudy/" + csId)).StatusCode);
            // Under the token, a case study id that does not exist gives an envelope error rather
            // than data.
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Get("/api/Report/CaseStudy/" + MongoDB.Bson.ObjectId.GenerateNewId(), anonymous)));

            var revoked = await _api.Delete("/api/SharedCasestudy/" + token);
            // Delete answers with the envelope nested under data.
            Assert.True(revoked.GetProperty("data").GetProperty("isValid").GetBoolean());
            var check = await _api.Get("/api/SharedCasestudy/Check/" + token, anonymous);
            Assert.False(check.GetProperty("data").GetProperty("isValid").GetBoolean());
            // After revocation, the same header no longer opens the report route.
            Assert.Equal(401, (int)(await anonymous.GetAsync("/api/Report/CaseStudy/" + csId)).StatusCode);
        }
    }
}
