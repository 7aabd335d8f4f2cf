/*
 * Drives the pap smear, observation type, group, form and observation endpoints end to end through
 * the shared API fixture. Each test creates its own groups, types and case studies. Every name and
 * code carries a random per-instance suffix, so searches and uniqueness checks don't see rows left
 * by other tests in the same collection. Results are checked both through the API's responses and,
 * via Stored, against the observation rows read straight from the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Models;
using Repository.IRepository;
using Xunit;
using static DPS.Tests.ApiFixture;

namespace DPS.Tests
{
    /// <summary>
    /// Pap smear reporting (J24), observations and forms (J25).
    /// </summary>
    [Collection("api")]
    public class PapSmearTests
    {
        private readonly ApiFixture _api;
        /// <summary>
        /// xUnit builds a new instance for each test method, so each test gets its own
        /// eight-character suffix.
        /// </summary>
        private readonly string _suffix = Guid.NewGuid().ToString("N").Substring(0, 8);

        public PapSmearTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// The name has a space before the suffix but the code does not;
        /// GroupUpdateAndMigrationKeepTheirObservationType relies on this name form when it checks
        /// duplicate names.
        /// </summary>
        private async Task<string> Group(string name) =>
            Id(await _api.Post("/api/OTGroup", new { name = name + " " + _suffix, code = name + _suffix, singleOrMultichoice = true }));

        /// <summary>
        /// dataType 0 with no dataSource is the default; a type with dataType 1 must get a
        /// dataSource, as FormsAndObservationsOfACase checks. groupId may be null to leave the type
        /// outside any group.
        /// </summary>
        private async Task<string> Type(string name, string groupId, int dataType = 0, object dataSource = null) =>
            Id(await _api.Post("/api/ObservationType", new { name = name + " " + _suffix, codeOT = name + _suffix, dataType, dataSource, otGroupId = groupId }));

        /// <summary>
        /// Opens a visit for a new patient and takes the case study id from the casestudy object in
        /// the response.
        /// </summary>
        private async Task<string> CaseStudy() =>
            (await _api.NewVisit("PS" + _suffix, "Pap " + _suffix, "F", 1985)).GetProperty("casestudy").GetProperty("id").GetString();

        /// <summary>
        /// Reads rows in a fresh scope, bypassing the API, to see what was actually persisted.
        /// </summary>
        private Dictionary<string, bool?> Stored(string caseStudyId, params string[] otIds)
        {
            using var scope = _api.Services.CreateScope();
            var observations = scope.ServiceProvider.GetRequiredService<IObservationRepository>().GetByCasestudyIdAndOTIds(otIds.ToList(), caseStudyId);
            // Requiring exactly one row per id catches a resave that adds rows instead of
            // replacing them.
            Assert.Equal(otIds.Length, observations.Count);
            return observations.ToDictionary(t => t.OTId, t => t.ValueBoolean);
        }

        [Fact]
        public async Task PapSmearReportIsSavedThenUpdatedWithGroupValues()
        {
            var groupA = await Group("PA");
            var groupB = await Group("PB");
            var a1 = await Type("PA1", groupA);
            var a2 = await Type("PA2", groupA);
            var b1 = await Type("PB1", groupB);
            // The property is named otId but carries group ids; the two groups are configured on
            // opposite sides before any report is saved.
            Assert.True((await _api.Post("/api/PapSmearConfig", new
            {
                otGroupConfigs = new[] { new { otId = groupA, direction = "left" }, new { otId = groupB, direction = "right" } }
            })).GetProperty("isValid").GetBoolean());
            var caseStudyId = await CaseStudy();

            // Two rounds on the same case study with flipped values, so a stale value from round
            // one would fail round two.
            foreach (var (conclusion, valueA2, valueB1) in new[] { ("KL1", true, false), ("KL2", false, true) })
            {
                var saved = await _api.Post("/api/PapSmear", new
                {
                    casestudyId = caseStudyId,
                    conclusion,
                    observations = new object[] { new { otId = a1, valueBoolean = (bool?)null }, new { otId = a2, valueBoolean = valueA2 }, new { otId = b1, valueBoolean = valueB1 } }
                });
                Assert.True(saved.GetProperty("isValid").GetBoolean());

                var report = (await _api.Get("/api/PapSmear/" + caseStudyId)).GetProperty("jsonData");
                Assert.Equal(conclusion, report.GetProperty("conclusion").GetString());
                var items = report.GetProperty("otItems").EnumerateArray().ToDictionary(t => t.GetProperty("id").GetString());
                Assert.Equal(valueA2, items[a2].GetProperty("valueBoolean").GetBoolean());
                // A type sent with a null value comes back as JSON null, not false.
                Assert.Equal(JsonValueKind.Null, items[a1].GetProperty("valueBoolean").ValueKind);

                // One row per type and per group, the group true when any of its types is.
                var stored = Stored(caseStudyId, a1, a2, b1, groupA, groupB);
                // Round one: a1 null, a2 true gives groupA true and groupB false from b1; round
                // two: a2 false gives groupA false, and b1 true gives groupB true.
                Assert.Equal(valueA2, stored[groupA]);
                Assert.Equal(valueB1, stored[groupB]);
            }

            // An unknown case study id with no observations must produce this exact error text.
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Post("/api/PapSmear", new { casestudyId = "6b1ee1269153aaf616f70000", observations = new object[0] })));
        }

        [Fact]
        public async Task SeveritiesAndTemplatesFollowTheConfig()
        {
            var group = await Group("TA");
            var other = await Group("TX");
            var type = await Type("TA1", group);
            // Only group is configured; other is left out so that template checks below can tell
            // the two apart.
            await _api.Post("/api/PapSmearConfig", new { otGroupConfigs = new[] { new { otId = group, direction = "left" } } });

            // @operator escapes the keyword; the later "with" expressions copy this anonymous
            // object and change single members.
            var severity = new { id = "000000000000000000000000", name = "Nang " + _suffix, otIds = new[] { type }, @operator = 0, colorBg = "#f00", colorText = "#fff" };
            var config = (await _api.Post("/api/PapSmearConfig/Severity", severity)).GetProperty("jsonData");
            // The created severity is expected as the last entry of the returned config, with an
            // id assigned by the server.
            var severityId = config.GetProperty("severities").EnumerateArray().Last().GetProperty("id").GetString();
            // Posting again with the server's id must rename that entry in place, not add one.
            config = (await _api.Post("/api/PapSmearConfig/Severity", severity with { id = severityId, name = "Nhe " + _suffix })).GetProperty("jsonData");
            Assert.Equal("Nhe " + _suffix, config.GetProperty("severities").EnumerateArray().Single(t => t.GetProperty("id").GetString() == severityId).GetProperty("name").GetString());
            Assert.Equal("Không tồn tại mức độ nghiêm trọng", Error(await _api.Post("/api/PapSmearConfig/Severity", severity with { id = "6b1ee1439153aaf616f70000" })));
            // A single unknown id in otIds rejects the whole severity.
            Assert.Equal("Không tồn tại OT", Error(await _api.Post("/api/PapSmearConfig/Severity", severity with { otIds = new[] { type, "6b1ee1439153aaf616f70000" } })));
            // A client made directly from the fixture, used without the helper methods, must get
            // 401 from both config endpoints.
            var anonymous = _api.CreateClient();
            Assert.Equal(401, (int)(await anonymous.PostAsJsonAsync("/api/PapSmearConfig", new { bodyPartIds = new[] { "6b1ee1439153aaf616f70000" } })).StatusCode);
            Assert.Equal(401, (int)(await anonymous.PostAsJsonAsync("/api/PapSmearConfig/Severity", severity with { otIds = new[] { "6b1ee1439153aaf616f70000" } })).StatusCode);
            var info = (await _api.Get("/api/PapSmearConfig/Info")).GetProperty("jsonData");
            // Info lists severities under the id of the observation type they cover.
            Assert.Contains(info.GetProperty("severities").EnumerateArray(), t => t.GetProperty("id").GetString() == type);
            // The config posted above holds only group, so it is expected as the first entry.
            Assert.Equal(group, info.GetProperty("otGroupConfigs")[0].GetProperty("id").GetString());

            // Each template has one group request holding a single value for type.
            object Template(string name, string groupId) => new
            {
                name = name + _suffix, code = name + _suffix, conclusion = "KL",
                papSmearOTGroupRequests = new[] { new { otGroupId = groupId, otTemplateRequests = new[] { new { otId = type, valueBoolean = true } } } }
            };
            Assert.True((await _api.Post("/api/PapSmearTemplate", Template("T1", group))).GetProperty("isValid").GetBoolean());
            // Repeating the same name must be rejected.
            Assert.Equal("Tên đã tồn tại", Error(await _api.Post("/api/PapSmearTemplate", Template("T1", group))));
            // A group that is missing from the config is rejected when a template is created.
            Assert.Equal("OTGroup bạn chọn chưa được cấu hình", Error(await _api.Post("/api/PapSmearTemplate", Template("T2", other))));

            // The lower-case keyword must still find "T1" plus suffix.
            var found = (await _api.Post("/api/PapSmearTemplate/Search", new { keyword = "t1" + _suffix })).GetProperty("jsonData").GetProperty("data");
            var templateId = found[0].GetProperty("id").GetString();
            Assert.True((await _api.Put("/api/PapSmearTemplate/" + templateId, Template("T1", other))).GetProperty("isValid").GetBoolean());
            var groups = (await _api.Get("/api/PapSmearTemplate/" + templateId)).GetProperty("jsonData").GetProperty("papSmearOTGroups");
            Assert.Equal(other, groups.EnumerateArray().Single().GetProperty("otGroupId").GetString());

            await _api.Delete("/api/PapSmearTemplate/" + templateId);
            // A deleted template can no longer be fetched.
            Assert.Equal("Không tồn tại mẫu", Error(await _api.Get("/api/PapSmearTemplate/" + templateId)));
        }

        [Fact]
        public async Task FormsAndObservationsOfACase()
        {
            var group = await Group("FA");
            // With all=true a new group also shows up as an observation type entry flagged
            // isOTGroup, while the plain search counts none.
            var groupType = (await _api.Post("/api/ObservationType/Search?all=true", new { keyword = "FA" + _suffix })).GetProperty("jsonData");
            Assert.True(groupType.GetProperty("data")[0].GetProperty("isOTGroup").GetBoolean());
            Assert.Equal(0, (await _api.Post("/api/ObservationType/Search", new { keyword = "FA" + _suffix })).GetProperty("jsonData").GetProperty("total").GetInt32());
            // A choice type (dataType 1) sent without a dataSource is rejected.
            Assert.Equal("Kiểu dữ liệu lựa chọn cần có giá trị", Error(await _api.Post("/api/ObservationType", new { name = "F0" + _suffix, codeOT = "F0" + _suffix, dataType = 1 })));
            var choice = await Type("FA1", group, 1, new[] { new { id = "1", text = "Co" } });
            // A plain type with no group and the default dataType.
            var text = await Type("FA2", null);

            var form = new { name = "Phiếu " + _suffix, formType = 0, otIds = new[] { choice, text } };
            var formId = Id(await _api.Post("/api/Form", form));
            // The same form posted twice: the name must be unique.
            Assert.Equal("Tên mẫu in đã tồn tại", Error(await _api.Post("/api/Form", form)));
            // An unknown observation type id makes the id list invalid.
            Assert.Equal("Danh sách observation type k hợp lệ", Error(await _api.Post("/api/Form", form with { name = "Other " + _suffix, otIds = new[] { choice, "6b1ee1439153aaf616f70000" } })));
            var detail = (await _api.Get("/api/Form/" + formId)).GetProperty("jsonData");
            Assert.Equal(2, detail.GetProperty("observationTypes").GetArrayLength());
            // The keyword lacks the diacritics of the stored name and still matches.
            var list = (await _api.Post("/api/Form/Search", new { keyword = "phieu " + _suffix, formType = 0 })).GetProperty("jsonData");
            Assert.Equal(formId, list.GetProperty("data")[0].GetProperty("id").GetString());

            var caseStudyId = await CaseStudy();
            // Saving twice must overwrite, leaving two rows (one per type) with the second text
            // value.
            foreach (var value in new[] { "a", "b" })
            {
                Assert.True((await _api.Post("/api/Observation/Multi", new
                {
                    casestudyId = caseStudyId,
                    observations = new object[] { new { otId = choice, valueSelections = new[] { "1" } }, new { otId = text, valueString = value } }
                })).GetProperty("isValid").GetBoolean());
            }
            using var scope = _api.Services.CreateScope();
            var stored = scope.ServiceProvider.GetRequiredService<IObservationRepository>().GetByCasestudyId(caseStudyId);
            Assert.Equal(2, stored.Count);
            Assert.Equal("b", stored.Single(t => t.OTId == text).ValueString);

            await _api.Delete("/api/Form/" + formId);
            // Deleting the same form again produces the error.
            Assert.Equal("Không tìm thấy dữ liệu", Error(await _api.Delete("/api/Form/" + formId)));
        }

        [Fact]
        public async Task GroupUpdateAndMigrationKeepTheirObservationType()
        {
            var groupId = await Group("GA");
            // Surrounding spaces are trimmed before the duplicate check, so " GA " plus suffix
            // clashes with the existing "GA " plus suffix.
            Assert.Equal("Tên đã bị trùng", Error(await _api.Post("/api/OTGroup", new { name = " GA " + _suffix + " ", code = "GZ" + _suffix })));
            await _api.Put("/api/OTGroup/" + groupId, new { name = "GB " + _suffix, code = "GB" + _suffix });

            // Added through the repository, not the API, so no observation type entry is created
            // for it until the migration runs.
            var missing = new OTGroup { Name = "GM " + _suffix, Code = "GM" + _suffix };
            using (var scope = _api.Services.CreateScope())
            {
                scope.ServiceProvider.GetRequiredService<IOTGroupRepository>().Add(missing);
            }
            await _api.Get("/api/OTGroup/MigrateOTGroup");

            var types = (await _api.Post("/api/ObservationType/Search?all=true", new { keyword = _suffix })).GetProperty("jsonData").GetProperty("data");
            var byId = types.EnumerateArray().ToDictionary(t => t.GetProperty("id").GetString(), t => t.GetProperty("codeOT").GetString());
            Assert.Equal("GB" + _suffix, byId[groupId]);
            // Relies on Add filling in missing.Id; the entries match group ids, and the renamed
            // group's entry carries the new code.
            Assert.Equal("GM" + _suffix, byId[missing.Id]);

            Data(await _api.Delete("/api/OTGroup/" + groupId));
            types = (await _api.Post("/api/ObservationType/Search?all=true", new { keyword = _suffix })).GetProperty("jsonData").GetProperty("data");
            // Deleting the group also removes its observation type entry.
            Assert.DoesNotContain(types.EnumerateArray(), t => t.GetProperty("id").GetString() == groupId);
        }
    }
}
