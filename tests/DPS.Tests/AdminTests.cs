/*
 * Drives the administration endpoints over HTTP through the shared API fixture. These cover users,
 * groups, branches, technicians, system configuration, common info and the upload-tool code. Each
 * test appends its own random suffix to every name, so it can search and check uniqueness without
 * seeing data left by other tests or earlier runs. Users are made through the register endpoint
 * and read back through repositories resolved from the host. Successful answers are unwrapped with
 * Data and failures compared by Error against the API's Vietnamese messages. Tokens for non-admin
 * users come from the authentication service's Login.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Repository;
using Repository.IRepository;
using Service.Authen;
using Utilities;
using Xunit;
using static DPS.Tests.ApiFixture;

namespace DPS.Tests
{
    /// <summary>
    /// The administration jobs (J0, J2 to J6) as a user calls them, and the rules they rest on.
    /// </summary>
    [Collection("api")]
    public class AdminTests
    {
        /// <summary>
        /// Message the API gives for any id that matches no record; many asserts below expect it.
        /// </summary>
        private const string NotFound = "Không tìm thấy dữ liệu";
        private readonly ApiFixture _api;
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own 8 hex characters from a
        /// Guid.
        /// </summary>
        private readonly string _s = Guid.NewGuid().ToString("N").Substring(0, 8);

        public AdminTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Takes the data array of a paged answer and returns one string field of each item in
        /// answer order, so sort asserts can compare whole arrays.
        /// </summary>
        private string[] Names(JsonElement page, string field) =>
            Data(page).GetProperty("data").EnumerateArray().Select(t => t.GetProperty(field).GetString()).ToArray();

        /// <summary>
        /// Resolves from a new scope on each call.
        /// </summary>
        private T Repository<T>() => _api.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

        /// <summary>Registers a user through UserController and returns its id.</summary>
        private async Task<string> Register(string name, string fullName)
        {
            Data(await _api.Post("/api/User/Register", new { username = name + _s, password = "pw@123", fullName = fullName + _s, email = name + _s + "@x.vn", phoneNo = "0912345678" }));
            // The register answer is not used for the id; the user is looked up by its suffixed
            // username instead.
            return Repository<IUsersRepository>().GetUserByUserName(name + _s).Id;
        }

        /// <summary>
        /// Signs in a user made by Register; if Login returns null, reading Value throws, which
        /// fails the test.
        /// </summary>
        private async Task<HttpClient> SignIn(string name)
        {
            using var scope = _api.Services.CreateScope();
            var token = await scope.ServiceProvider.GetRequiredService<IMSAAuthenService>().Login(name + _s, "pw@123");
            var client = _api.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.Value);
            return client;
        }

        [Fact]
        public async Task TokenWithoutTheRoleIsForbiddenAndDisabledUserUnknown()
        {
            var id = await Register("norole", "No Role");
            var client = await SignIn("norole");
            // A valid token without a role is refused with 403, not 401.
            Assert.Equal(403, (int)(await client.GetAsync("/api/Role")).StatusCode);

            // The disable route toggles: the first call disables the user, and its still-valid
            // token is then unknown (401). The second call enables it again, giving 403 once more.
            Data(await _api.Get("/api/User/Disable/" + id));
            Assert.Equal(401, (int)(await client.GetAsync("/api/Role")).StatusCode);
            Data(await _api.Get("/api/User/Disable/" + id));
            Assert.Equal(403, (int)(await client.GetAsync("/api/Role")).StatusCode);
        }

        [Fact]
        public async Task UsersRegisterSearchUpdate()
        {
            var first = await Register("ua", "Nguyen Van A");
            await Register("ub", "Tran Thi B");
            // The keyword is the suffix, so only this test's two users match; sorted descending by
            // Username, "ub…" comes before "ua…".
            Assert.Equal(new[] { "ub" + _s, "ua" + _s }, Names(await _api.Post("/api/User/Get", new { keyword = _s, skip = 0, take = 10, sortField = "Username", sortDir = "desc" }), "username"));
            // The full name is stored with the suffix at its end, so "Van A" plus the suffix
            // matches only "Nguyen Van A" plus the suffix.
            Assert.Single(Data(await _api.Post("/api/User/Search", new { keyword = "Van A" + _s, skip = 0, take = 10 })).EnumerateArray());

            Data(await _api.Put("/api/User/" + first, new { fullName = "Le Van Cuong" + _s, email = "c" + _s + "@x.vn", phoneNo = "0987654321", hisCode = "H" + _s }));
            var user = Repository<IUsersRepository>().GetById(first);
            // The update derives FirstName from the last word of the full name: "Le Van Cuong"
            // plus the suffix gives "Cuong" plus the suffix.
            Assert.Equal(("Cuong" + _s, "c" + _s + "@x.vn", "H" + _s), (user.FirstName, user.Email, user.HisCode));
            var role = Data(await _api.Post("/api/User/Role", new { keyword = "Cuong" + _s, skip = 0, take = 10 }));
            // A user with no group has an empty roles list in the role listing.
            Assert.Empty(role.GetProperty("data")[0].GetProperty("roles").EnumerateArray());
        }

        [Fact]
        public async Task UsersRefuseDuplicatesAndUnknownAccounts()
        {
            var id = await Register("da", "Dup A");
            await Register("db", "Dup B");
            // Register checks the username first and then the email; update checks the email
            // against other users.
            Assert.Equal("Tên đăng nhập đã tồn tại", Error(await _api.Post("/api/User/Register", new { username = "da" + _s, password = "p", fullName = "X", email = "new" + _s + "@x.vn" })));
            Assert.Equal("Email người dùng đã tồn tại", Error(await _api.Post("/api/User/Register", new { username = "dc" + _s, password = "p", fullName = "X", email = "da" + _s + "@x.vn" })));
            Assert.Equal("Email đã được sử dụng", Error(await _api.Put("/api/User/" + id, new { fullName = "Dup A", email = "db" + _s + "@x.vn" })));
            // A well-formed id that no record has.
            Assert.Equal(NotFound, Error(await _api.Put("/api/User/000000000000000000000abc", new { fullName = "X", email = "y" })));
            Assert.Equal(NotFound, Error(await _api.Get("/api/User/Disable/000000000000000000000abc")));
            // The username route refuses names already present locally, and names the directory
            // does not know.
            Assert.Equal("Tên đăng nhập đã tồn tại", Error(await _api.Post("/api/User/Username", new { username = "da" + _s })));
            Assert.Equal("Không tồn tại người sử dụng trên ELRONEX", Error(await _api.Post("/api/User/Username", new { username = "none" + _s })));
        }

        [Fact]
        public async Task UsernameAddsDirectoryAccount()
        {
            var username = "dir" + _s;
            using (var scope = _api.Services.CreateScope())
            {
                // The id is the 20-character prefix plus 4 suffix characters, 24 hex characters
                // unique to this test; the directory keeps it encrypted.
                await scope.ServiceProvider.GetRequiredService<IMSAAuthenService>().Register("6650aaaaaaaaaaaaaaaa" + _s.Substring(0, 4), new Models.Request.UserRequest { Username = username, Password = "pw@123", Email = username + "@dir.vn" });
            }
            // Ids the key does not open store no user, neither imported nor registered.
            using var otherKey = _api.WithWebHostBuilder(b => b.ConfigureServices(s => s.PostConfigure<AppSettings>(o => o.PrivateKeyXML = RSA.Create().ToXmlString(true))));
            var client = otherKey.CreateClient();
            // Reuses the admin authorization of the main host, so only the key differs between the
            // two calls.
            client.DefaultRequestHeaders.Authorization = (await _api.SignedIn()).DefaultRequestHeaders.Authorization;
            // Both import and registration fail with the generic exception message.
            Assert.Equal(ErrorConstants.CommonMessage.EXCEPTION, Error(await _api.Post("/api/User/Username", new { username }, client)));
            Assert.Equal(ErrorConstants.CommonMessage.EXCEPTION, Error(await _api.Post("/api/User/Register", new { username = "rk" + _s, password = "pw@123", fullName = "Key " + _s, email = "rk" + _s + "@x.vn" }, client)));
            Assert.Null(Repository<IUsersRepository>().GetUserByUserName(username));
            Assert.Null(Repository<IUsersRepository>().GetUserByUserName("rk" + _s));

            // On the main host the import works and keeps the directory's id and email.
            var user = Data(await _api.Post("/api/User/Username", new { username }));
            Assert.Equal(("6650aaaaaaaaaaaaaaaa" + _s.Substring(0, 4), username + "@dir.vn"), (user.GetProperty("id").GetString(), user.GetProperty("email").GetString()));
            Assert.Equal(username, Repository<IUsersRepository>().GetById(user.GetProperty("id").GetString()).Username);
        }

        [Fact]
        public async Task GroupRolesFollowTheirUsers()
        {
            var user = await Register("gu", "Group User");
            var group = Id(await _api.Post("/api/Group", new { name = "G" + _s, desc = "d" }));
            var other = Id(await _api.Post("/api/Group", new { name = "H" + _s }));
            // Assigns two seeded roles to the group by id; a member's Roles then hold the role
            // names.
            Data(await _api.Post("/api/Group/Role/" + group, new { roleIds = new[] { "665000000000000000000102", "665000000000000000000104" } }));
            Data(await _api.Post("/api/Group/AddUser", new { userId = user, groupId = group }));
            // Sorted before comparing, since the order of Roles is not asserted.
            Assert.Equal(new[] { "Bác sĩ duyệt", "Kỹ thuật viên" }, Repository<IUsersRepository>().GetById(user).Roles.OrderBy(t => t).ToArray());
            Assert.Equal(user, Data(await _api.Get("/api/Group/User/" + group))[0].GetProperty("id").GetString());
            Assert.Equal(new[] { "Bác sĩ duyệt", "Kỹ thuật viên" }, Data(await _api.Post("/api/Group/Search", new { keyword = "G" + _s, skip = 0, take = 10 })).GetProperty("data")[0].GetProperty("roles").EnumerateArray().Select(t => t.GetString()).OrderBy(t => t).ToArray());
            // An empty list clears the group's roles, and its members' Roles follow.
            Data(await _api.Post("/api/Group/Role/" + group, new { roleIds = new string[0] }));
            Assert.Empty(Repository<IUsersRepository>().GetById(user).Roles);

            // Replaces the user's groups with only the other group, which has no roles, so Roles
            // stay empty.
            Data(await _api.Put("/api/Group/UserGroup/" + user, new { groupIds = new[] { other } }));
            Assert.Equal(other, Data(await _api.Get("/api/Group/UserGroup/" + user))[0].GetProperty("id").GetString());
            Assert.Empty(Repository<IUsersRepository>().GetById(user).Roles);
            Data(await _api.Put("/api/Group/" + other, new { name = "H2" + _s, desc = "e" }));
            Assert.Equal("H2" + _s, Data(await _api.Get("/api/Group/" + other)).GetProperty("name").GetString());
            Data(await _api.Delete("/api/Group/" + other));
            // After delete, the group lookup answers with null data rather than an error.
            Assert.Equal(JsonValueKind.Null, Data(await _api.Get("/api/Group/" + other)).ValueKind);
        }

        [Fact]
        public async Task GroupsRefuseDuplicatesAndUnknowns()
        {
            var user = await Register("gv", "Group V");
            var group = Id(await _api.Post("/api/Group", new { name = "K" + _s }));
            var other = Id(await _api.Post("/api/Group", new { name = "L" + _s }));
            Assert.Equal("Tên nhóm đã tồn tại", Error(await _api.Post("/api/Group", new { name = "K" + _s })));
            // Renaming to a name another group holds is refused like creating one.
            Assert.Equal("Tên nhóm đã tồn tại", Error(await _api.Put("/api/Group/" + other, new { name = "K" + _s })));
            Data(await _api.Post("/api/Group/AddUser", new { userId = user, groupId = group }));
            Assert.Equal("Thành viên đã ở trong nhóm", Error(await _api.Post("/api/Group/AddUser", new { userId = user, groupId = group })));
            Data(await _api.Post("/api/Group/RemoveUser", new { userId = user, groupId = group }));
            Assert.Equal("Thành viên không ở trong nhóm", Error(await _api.Post("/api/Group/RemoveUser", new { userId = user, groupId = group })));
            // An unknown group in the list gives NotFound.
            Assert.Equal(NotFound, Error(await _api.Put("/api/Group/UserGroup/" + user, new { groupIds = new[] { "000000000000000000000abc" } })));
            Assert.Equal("Không tồn tại nhóm", Error(await _api.Post("/api/Group/Role/000000000000000000000abc", new { roleIds = new string[0] })));
            Assert.Equal(NotFound, Error(await _api.Post("/api/Group/AddUser", new { userId = "000000000000000000000abc", groupId = group })));
            Data(await _api.Post("/api/Group/Role/" + group, new { roleIds = new[] { "665000000000000000000102" } }));
            // One unknown id makes the whole assignment fail, and the next line shows the group
            // keeps only its earlier role, so nothing is applied in part.
            Assert.Equal(NotFound, Error(await _api.Post("/api/Group/Role/" + group, new { roleIds = new[] { "665000000000000000000103", "000000000000000000000abc" } })));
            Assert.Equal(new[] { "Bác sĩ duyệt" }, Data(await _api.Post("/api/Group/Search", new { keyword = "K" + _s, skip = 0, take = 10 })).GetProperty("data")[0].GetProperty("roles").EnumerateArray().Select(t => t.GetString()));
            // A member whose user is gone makes the roles of its users fail to follow, and the answer says so.
            Repository<IUserGroupMappingRepository>().Add(new Models.UserGroupMapping(group, "000000000000000000000abc"));
            // Fails with the generic exception message.
            Assert.Equal(ErrorConstants.CommonMessage.EXCEPTION, Error(await _api.Post("/api/Group/Role/" + group, new { roleIds = new[] { "665000000000000000000103" } })));
            Assert.Equal(NotFound, Error(await _api.Delete("/api/Group/000000000000000000000abc")));
        }

        [Fact]
        public async Task BranchMembersFollowToggleAndDelete()
        {
            var user = await Register("bu", "Branch User");
            // Names are trimmed: " B" plus the suffix plus a space is stored as "B" plus the
            // suffix.
            var branch = Data(await _api.Post("/api/Branch", new { name = " B" + _s + " ", description = "one" }));
            var id = branch.GetProperty("id").GetString();
            Assert.Equal("B" + _s, branch.GetProperty("name").GetString());
            Data(await _api.Post("/api/Branch/AddUser", new { userId = user, branchId = id }));
            Assert.Equal(user, Data(await _api.Get("/api/Branch/User/" + id))[0].GetProperty("id").GetString());
            // Adding a user to a branch puts the branch id in the user's Branchs.
            Assert.Equal(new[] { id }, Repository<IUsersRepository>().GetById(user).Branchs);

            // The toggle flips isEnabled; disabling removes the branch from every member's
            // Branchs.
            Assert.False(Data(await _api.Put("/api/Branch/Toggle/" + id, null)).GetProperty("isEnabled").GetBoolean());
            Assert.Empty(Repository<IUsersRepository>().GetById(user).Branchs);
            var late = await Register("bw", "Branch W");
            Data(await _api.Post("/api/Branch/AddUser", new { userId = late, branchId = id }));
            // Enabling again puts it back for all members, including one added while the branch
            // was disabled.
            Data(await _api.Put("/api/Branch/Toggle/" + id, null));
            Assert.Equal(new[] { id }, Repository<IUsersRepository>().GetById(user).Branchs);
            Assert.Equal(new[] { id }, Repository<IUsersRepository>().GetById(late).Branchs);

            Assert.Equal("C" + _s, Data(await _api.Put("/api/Branch/" + id, new { name = "C" + _s })).GetProperty("name").GetString());
            Assert.Equal(new[] { "C" + _s }, Names(await _api.Post("/api/Branch/Search", new { keyword = _s, skip = 0, take = 10 }), "name"));
            // Deleting clears the branch from every member, and later member lookups give
            // NotFound.
            Data(await _api.Delete("/api/Branch/" + id));
            Assert.Empty(Repository<IUsersRepository>().GetById(user).Branchs);
            Assert.Empty(Repository<IUsersRepository>().GetById(late).Branchs);
            Assert.Equal(NotFound, Error(await _api.Get("/api/Branch/User/" + id)));
        }

        [Fact]
        public async Task BranchesRefuseDuplicatesAndUnknowns()
        {
            var user = await Register("bv", "Branch V");
            var id = Id(await _api.Post("/api/Branch", new { name = "D" + _s }));
            var other = Id(await _api.Post("/api/Branch", new { name = "E" + _s }));
            Assert.Equal("Tên đã bị trùng", Error(await _api.Post("/api/Branch", new { name = "D" + _s })));
            Assert.Equal("Tên đã bị trùng", Error(await _api.Put("/api/Branch/" + other, new { name = "D" + _s })));
            // Updating a branch with its own name is allowed; the duplicate check ignores the
            // record itself.
            Data(await _api.Put("/api/Branch/" + id, new { name = "D" + _s, description = "same name" }));
            Data(await _api.Post("/api/Branch/AddUser", new { userId = user, branchId = id }));
            Assert.Equal("Người dùng đã thuộc chi nhánh", Error(await _api.Post("/api/Branch/AddUser", new { userId = user, branchId = id })));
            // Removing from a branch the user is not in is refused.
            Assert.Equal("Người dùng không thuộc chi nhánh", Error(await _api.Post("/api/Branch/RemoveUser", new { userId = user, branchId = other })));
            Data(await _api.Post("/api/Branch/RemoveUser", new { userId = user, branchId = id }));
            Assert.Empty(Repository<IUsersRepository>().GetById(user).Branchs);
            Assert.Equal(NotFound, Error(await _api.Put("/api/Branch/Toggle/000000000000000000000abc", null)));
            Assert.Equal(NotFound, Error(await _api.Post("/api/Branch/AddUser", new { userId = "000000000000000000000abc", branchId = id })));
        }

        [Fact]
        public async Task TechniciansSearchSortedAndRefuseDuplicates()
        {
            // The name is stored trimmed, so the duplicate-name checks below match it without
            // spaces.
            var first = Id(await _api.Post("/api/Technician", new { name = " T1" + _s + " ", phoneNo = "0911", hisCode = "K1" + _s }));
            var second = Id(await _api.Post("/api/Technician", new { name = "T2" + _s }));
            // A new name with a taken HIS code fails on the code.
            Assert.Equal("Mã HIS đã bị trùng", Error(await _api.Post("/api/Technician", new { name = "T3" + _s, hisCode = "K1" + _s })));
            Assert.Equal("Tên đã bị trùng", Error(await _api.Post("/api/Technician", new { name = "T1" + _s })));
            Assert.Equal("Tên đã bị trùng", Error(await _api.Put("/api/Technician/" + second, new { name = "T1" + _s })));
            // Keeping its own name but taking another technician's HIS code fails on the code.
            Assert.Equal("Mã HIS đã bị trùng", Error(await _api.Put("/api/Technician/" + second, new { name = "T2" + _s, hisCode = "K1" + _s })));
            Data(await _api.Put("/api/Technician/" + second, new { name = "T0" + _s, hisCode = "K2" + _s }));
            // Renamed to "T0", the second technician sorts ahead of "T1" in ascending name order.
            Assert.Equal(new[] { "T0" + _s, "T1" + _s }, Names(await _api.Post("/api/Technician/Search", new { keyword = _s, skip = 0, take = 10, sortField = "Name", sortDir = "asc" }), "name"));

            Data(await _api.Delete("/api/Technician/" + first));
            // A second delete of the same id gives NotFound.
            Assert.Equal(NotFound, Error(await _api.Delete("/api/Technician/" + first)));
            Assert.Equal(new[] { "T0" + _s }, Names(await _api.Post("/api/Technician/Search", new { keyword = _s, skip = 0, take = 10 }), "name"));
            // The deleted technician is gone from the full list as well as from search.
            Assert.DoesNotContain(Data(await _api.Get("/api/Technician")).EnumerateArray(), t => t.GetProperty("id").GetString() == first);
        }

        [Fact]
        public async Task ConfigCommonInfoAndUploadCodes()
        {
            var config = Data(await _api.Get("/api/SystemConfig"));
            // Copies the whole configuration as a dictionary so that only imageName changes when
            // posted.
            var changed = JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(config.GetRawText());
            changed["imageName"] = "logo" + _s;
            try
            {
                Assert.Equal("logo" + _s, Data(await _api.Post("/api/SystemConfig", changed)).GetProperty("imageName").GetString());
                Assert.Equal("logo" + _s, Data(await _api.Get("/api/SystemConfig")).GetProperty("imageName").GetString());
            }
            finally
            {
                // Restores the original configuration even if an assert fails, since other tests
                // share the host.
                Data(await _api.Post("/api/SystemConfig", config));
            }
            Assert.True(Data(await _api.Get("/api/SystemConfig/AppSettings")).GetProperty("allowOldCasestudyInNewDPS").GetBoolean());

            var titles = Data(await _api.Get("/api/CommonInfo")).EnumerateArray().Select(t => t.GetProperty("title").GetString()).ToList();
            // Common info comes back already ordered by title.
            Assert.Equal(titles.OrderBy(t => t).ToList(), titles);
            Assert.True(Guid.TryParse(Data(await _api.Get("/api/CommonInfo/uuid")).GetString(), out _));

            var code = Data(await _api.Get("/api/UploadToolCode")).GetString();
            var saved = Data(await _api.Post("/api/UploadToolCode", new { code })).GetString();
            // Posting the same code twice gives the same saved value.
            Assert.Equal(saved, Data(await _api.Post("/api/UploadToolCode", new { code })).GetString());
            // After the posts, the stored code no longer equals the code first read.
            Assert.NotEqual(code, Data(await _api.Get("/api/UploadToolCode")).GetString());
        }
    }
}
