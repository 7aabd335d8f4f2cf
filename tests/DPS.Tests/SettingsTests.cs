/*
 * Drives the user settings, grid rule, grid column, export template, label and mark type routes of
 * the signed-in user. Each test object gets its own random suffix, which keeps names, codes and
 * colours from clashing with other tests and rows left by earlier runs. Several tests check the
 * exact error message returned for duplicates or for records already deleted, and remove the rules
 * they create in finally so later tests see the default rule set.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Repository.IRepository;
using Utilities;
using Xunit;
using static DPS.Tests.ApiFixture;

namespace DPS.Tests
{
    /// <summary>
    /// Personal settings (J7), grids, filters and export templates (J8), labels and mark types (J20).
    /// </summary>
    [Collection("api")]
    public class SettingsTests
    {
        /// <summary>
        /// The user id the settings rows are looked up by when a test clears them.
        /// </summary>
        private const string JdoeId = "6650f1a2b3c4d5e6f7a8b9c0";
        private readonly ApiFixture _api;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own eight-character
        /// suffix.
        /// </summary>
        private readonly string _suffix = Guid.NewGuid().ToString("N").Substring(0, 8);

        public SettingsTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Builds a grid rule body with a filter whose value mixes a number and a string and a
        /// descending sort on CreatedDate.
        /// </summary>
        private static object Rule(string name, int type, int priority, params string[] groupIds) => new
        {
            name,
            type,
            priority,
            groupIds,
            roleFilter1 = new { field = "Status", key = "in", value = new object[] { 1, "a" } },
            roleSort1 = new { field = "CreatedDate", value = "desc" }
        };

        [Fact]
        public async Task UserSettingsAreAddedFilteredResetAndSized()
        {
            // Hard-deletes the user's settings row if one exists, so the following save has to
            // create it.
            void NoSettings()
            {
                using var scope = _api.Services.CreateScope();
                var settings = scope.ServiceProvider.GetRequiredService<IUserSettingsRepository>().SelectByUserId(JdoeId);
                if (settings != null)
                {
                    scope.ServiceProvider.GetRequiredService<IUserSettingsRepository>().HardDelete(settings.Id);
                }
            }
            NoSettings();
            // This Put returns the whole response envelope, which is read for its isValid flag.
            Assert.True((await _api.Put("/api/UserSettings", new { layout = 2, themeType = 1 })).GetProperty("isValid").GetBoolean());
            Assert.Equal(2, Data(await _api.Get("/api/UserSettings")).GetProperty("layout").GetInt32());

            var saved = Data(await _api.Put("/api/UserSettings/FilterAndSort", new
            {
                roleFilter1 = new { field = "Status", key = "in", value = new object[] { 1, "a" } },
                roleSort1 = new { field = "CreatedDate", value = "asc" }
            }));
            // Saving an own filter and sort turns on the custom config flag.
            Assert.True(saved.GetProperty("useCustomConfig").GetBoolean());
            var read = Data(await _api.Get("/api/UserSettings"));
            // The mixed-type filter value must come back unchanged, with the string still at index
            // 1.
            Assert.Equal("a", read.GetProperty("roleFilter1").GetProperty("value")[1].GetString());
            // Saving the filter must leave the earlier layout in place.
            Assert.Equal(2, read.GetProperty("layout").GetInt32());

            // Reset turns the custom config off again.
            Assert.False(Data(await _api.Get("/api/UserSettings/ResetFilterAndSort")).GetProperty("useCustomConfig").GetBoolean());
            var sized = Data(await _api.Put("/api/UserSettings/KeyImage", new { useConstraint = true, constraintWidth = 800, constraintHeight = 600 }));
            Assert.Equal(800, sized.GetProperty("keyImageConstraintWidth").GetInt32());

            // Columns are sent as JSON strings: the valid list followed by the invalid one.
            Assert.True((await _api.Post("/api/UserSettings/CustomColumn", new
            {
                validColumns = "[{\"Name\":\"b" + _suffix + "\"}]",
                inValidColumns = "[{\"Name\":\"a" + _suffix + "\",\"IsValid\":true}]"
            })).GetProperty("isValid").GetBoolean());
            var columns = Data(await _api.Get("/api/UserSettings/CustomColumn")).EnumerateArray().ToList();
            Assert.Equal(new[] { "b" + _suffix, "a" + _suffix }, columns.Select(c => c.GetProperty("name").GetString()));
            // The read-back list keeps valid columns first, and an invalid column comes back with
            // IsValid false even though it was sent as true.
            Assert.Equal(new[] { true, false }, columns.Select(c => c.GetProperty("isValid").GetBoolean()));

            // Key image sizes saved first add the row as well.
            NoSettings();
            // With no settings row left, saving key image sizes must create the row rather than
            // fail.
            Data(await _api.Put("/api/UserSettings/KeyImage", new { useConstraint = true, constraintWidth = 640, constraintHeight = 480 }));
            Assert.Equal(640, Data(await _api.Get("/api/UserSettings")).GetProperty("keyImageConstraintWidth").GetInt32());
        }

        [Fact]
        public async Task SettingsWithoutOwnFilterTakeTheFirstRuleByPriority()
        {
            var group = Id(await _api.Post("/api/Group", new { name = "G" + _suffix }));
            // The rule belongs to a newly created group and has priority int.MinValue, so that it
            // comes before any other rule.
            var rule = Rule("R" + _suffix, (int)Constants.RoleType.NotSpecified, int.MinValue, group);
            var ruleId = Id(await _api.Post("/api/GridFilter", rule));
            try
            {
                // A rule with an existing name is refused.
                Assert.Equal("Tên đã tồn tại", Error(await _api.Post("/api/GridFilter", rule)));
                await _api.Put("/api/UserSettings", new { layout = 1 });
                // Without an own filter the settings show the rule: its name and its filter value
                // starting with 1.
                await _api.Get("/api/UserSettings/ResetFilterAndSort");
                var read = Data(await _api.Get("/api/UserSettings"));
                Assert.Equal("R" + _suffix, read.GetProperty("name").GetString());
                Assert.Equal(1, read.GetProperty("roleFilter1").GetProperty("value")[0].GetInt32());

                await _api.Put("/api/UserSettings/FilterAndSort", new { roleFilter1 = new { field = "Name" }, roleSort1 = new { field = "Name" } });
                read = Data(await _api.Get("/api/UserSettings"));
                // Once the user has an own filter, the rule is no longer applied and the name
                // comes back null.
                Assert.Equal(JsonValueKind.Null, read.GetProperty("name").ValueKind);
                Assert.Equal("Name", read.GetProperty("roleFilter1").GetProperty("field").GetString());

                // A disabled rule no longer applies.
                Data(await _api.Put("/api/GridFilter/" + ruleId, new
                {
                    name = "R" + _suffix, type = (int)Constants.RoleType.NotSpecified, priority = int.MinValue, groupIds = new[] { group }, enable = false,
                    roleFilter1 = new { field = "Status" }, roleSort1 = new { field = "CreatedDate" }
                }));
                await _api.Get("/api/UserSettings/ResetFilterAndSort");
                Assert.NotEqual("R" + _suffix, Data(await _api.Get("/api/UserSettings")).GetProperty("name").GetString());
            }
            finally
            {
                // The rule is deleted even if an assertion fails, so later tests do not pick it
                // up.
                await _api.Delete("/api/GridFilter/" + ruleId);
            }
            // A second delete must report that the rule no longer exists.
            Assert.Equal("Không tồn tại quy tắc", Error(await _api.Delete("/api/GridFilter/" + ruleId)));
        }

        [Fact]
        public async Task OnlyOneSystemWideGridRuleStands()
        {
            // A rule for the whole system is given the user id as a group, which must not be
            // stored.
            var ruleId = Id(await _api.Post("/api/GridFilter", Rule("A" + _suffix, (int)Constants.RoleType.All, 1, JdoeId)));
            try
            {
                var stored = Data(await _api.Get("/api/GridFilter/" + ruleId));
                Assert.Empty(stored.GetProperty("groupIds").EnumerateArray());
                // A second system-wide rule is refused while one exists.
                Assert.Equal("Đã tồn tại quy tắc cho toàn hệ thống", Error(await _api.Post("/api/GridFilter", Rule("B" + _suffix, (int)Constants.RoleType.All, 1))));
                // Updating the existing system-wide rule is allowed; the group name follows the
                // rule's new name.
                var updated = Data(await _api.Put("/api/GridFilter/" + ruleId, Rule("C" + _suffix, (int)Constants.RoleType.All, 2)));
                Assert.Equal("C" + _suffix, updated.GetProperty("groupName").GetString());
                // The update body sends no enable field, so the rule comes back disabled.
                Assert.False(updated.GetProperty("enable").GetBoolean());
            }
            finally
            {
                await _api.Delete("/api/GridFilter/" + ruleId);
            }
        }

        [Fact]
        public async Task GridColumnsKeepTheUsersOrderWithinTheDefaults()
        {
            var defaults = Data(await _api.Get("/api/UserGrid/Default/" + (int)Constants.GridType.CaseStudy));
            Assert.Contains(defaults.GetProperty("columns").EnumerateArray(), c => c.GetProperty("field").GetString() == "patientsName");

            // The user's columns: a valid one with a custom header, a field not among the
            // defaults, and another valid one.
            await _api.Post("/api/UserGrid", new
            {
                type = Constants.GridType.CaseStudy,
                columns = new[] { new { field = "patientsName", header = _suffix }, new { field = "unknown", header = "x" }, new { field = "state", header = "s" } }
            });
            var columns = Data(await _api.Get("/api/UserGrid/" + (int)Constants.GridType.CaseStudy)).EnumerateArray().ToList();
            // The unknown field is dropped and the remaining columns keep the order the user gave.
            Assert.Equal(new[] { "patientsName", "state" }, columns.Select(c => c.GetProperty("field").GetString()));
            Assert.Equal(_suffix, columns[0].GetProperty("header").GetString());
        }

        [Fact]
        public async Task ExportTemplatesAreNamedPerUserAndType()
        {
            var columns = new[] { new { field = "state", header = "S" } };
            var first = Id(await _api.Post("/api/UserExportTemplate", new { name = "E1" + _suffix, type = 2, columns }));
            var second = Id(await _api.Post("/api/UserExportTemplate", new { name = "E2" + _suffix, type = 2, columns }));
            // A second template of the same type with an existing name is refused.
            Assert.Equal("Tên đã tồn tại", Error(await _api.Post("/api/UserExportTemplate", new { name = "E1" + _suffix, type = 2, columns })));
            // The same name under another type is accepted, since names are unique only within a
            // type.
            Assert.True((await _api.Post("/api/UserExportTemplate", new { name = "E1" + _suffix, type = 1, columns })).GetProperty("isValid").GetBoolean());

            // Renaming to a name already used by another template of the same type is refused.
            Assert.Equal("Tên đã tồn tại", Error(await _api.Put("/api/UserExportTemplate/" + second, new { name = "E1" + _suffix, type = 2, columns })));
            await _api.Put("/api/UserExportTemplate/" + second, new { name = "E3" + _suffix, type = 2, columns = new[] { new { field = "slideCount", header = "N" } } });
            Assert.Equal("slideCount", Data(await _api.Get("/api/UserExportTemplate/" + second)).GetProperty("columns")[0].GetProperty("field").GetString());

            await _api.Delete("/api/UserExportTemplate/" + first);
            var names = Data(await _api.Get("/api/UserExportTemplate/Type/2")).EnumerateArray().Select(t => t.GetProperty("name").GetString()).ToList();
            Assert.Contains("E3" + _suffix, names);
            Assert.DoesNotContain("E1" + _suffix, names);
            // Updating a deleted template is refused.
            Assert.Equal("Mẫu xuất excel không tồn tại", Error(await _api.Put("/api/UserExportTemplate/" + first, new { name = "E4" + _suffix, type = 2, columns })));
        }

        [Fact]
        public async Task LabelsKeepNamesAndColoursApartAndHideWhenDeleted()
        {
            var first = Id(await _api.Post("/api/Label", new { name = "L1" + _suffix, color = "#1" + _suffix, priority = "1" }));
            var second = Id(await _api.Post("/api/Label", new { name = "L2" + _suffix, color = "#2" + _suffix, priority = "2", disable = true }));
            // Names must stay unique among labels.
            Assert.Equal("Tên nhãn đã tồn tại", Error(await _api.Post("/api/Label", new { name = "L1" + _suffix })));
            // Colours must stay unique too, so an update taking another label's colour is refused.
            Assert.Equal("Màu đã tồn tại", Error(await _api.Put("/api/Label/" + second, new { name = "L2" + _suffix, color = "#1" + _suffix })));
            // The second label was created disabled, so the list of enabled labels leaves it out.
            Assert.DoesNotContain(Data(await _api.Get("/api/Label/Enable")).EnumerateArray(), l => l.GetProperty("id").GetString() == second);

            // The keyword is upper-cased while the suffix is lower-case hex, so the search must
            // ignore case; sorting by name descending puts L2 first.
            var page = Data(await _api.Post("/api/Label/Search", new { keyword = _suffix.ToUpper(), sortField = "Name", sortDir = "desc" }));
            Assert.Equal(2, page.GetProperty("total").GetInt32());
            Assert.Equal(second, page.GetProperty("data")[0].GetProperty("id").GetString());

            await _api.Delete("/api/Label/" + first);
            // A deleted label no longer appears in search results.
            Assert.Equal(1, Data(await _api.Post("/api/Label/Search", new { keyword = _suffix })).GetProperty("total").GetInt32());
            Assert.Equal(ErrorConstants.CommonMessage.NOT_FOUND, Error(await _api.Put("/api/Label/" + first, new { name = "L3" + _suffix })));
        }

        [Fact]
        public async Task MarkTypesAreTrimmedAndKeptUnique()
        {
            // Name and description are sent with spaces around them, which the server trims.
            var first = Id(await _api.Post("/api/MarkType", new { name = " M1" + _suffix + " ", code = "C1" + _suffix, describe = " d " }));
            var second = Id(await _api.Post("/api/MarkType", new { name = "M2" + _suffix, code = "C2" + _suffix, describe = "d" }));
            // The name without spaces clashes with the trimmed first name.
            Assert.Equal("Tên đã bị trùng", Error(await _api.Post("/api/MarkType", new { name = "M1" + _suffix, code = "C3" + _suffix, describe = "d" })));
            // Codes must also stay unique, so taking the first mark type's code on update is
            // refused.
            Assert.Equal("Mã đã bị trùng", Error(await _api.Put("/api/MarkType/" + second, new { name = "M2" + _suffix, code = "C1" + _suffix, describe = "d" })));
            await _api.Put("/api/MarkType/" + second, new { name = "M2" + _suffix, code = "C4" + _suffix, describe = "e" });

            // The lower-case keyword still finds the upper-case code, so the search ignores case.
            var page = Data(await _api.Post("/api/MarkType/Search", new { keyword = "c4" + _suffix }));
            Assert.Equal("e", page.GetProperty("data")[0].GetProperty("describe").GetString());
            await _api.Delete("/api/MarkType/" + first);
            var names = Data(await _api.Get("/api/MarkType")).EnumerateArray().Select(m => m.GetProperty("name").GetString()).ToList();
            Assert.DoesNotContain("M1" + _suffix, names);
            Assert.Contains("M2" + _suffix, names);
            // A mark type that was already deleted is reported as not found.
            Assert.Equal(ErrorConstants.CommonMessage.NOT_FOUND, Error(await _api.Delete("/api/MarkType/" + first)));
        }
    }
}
