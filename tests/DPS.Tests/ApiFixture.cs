/*
 * Hosts the API in-process for xUnit tests and wraps its HTTP routes in helpers that sign in, send
 * JSON and unwrap the API's result envelope. SignedIn logs in once through the authentication
 * service and caches the token. Send falls back to one shared client built from that token. Json,
 * Data and Error assert status 200 and the isValid flag before returning jsonData or the first
 * error message. SignedInWith registers a user, rewrites its roles in the repository and logs in
 * as that user. One instance serves every class in the "api" collection, so the cached token and
 * client outlive a single test.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using DPSApi;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Repository.IRepository;
using Service.Authen;
using Xunit;

namespace DPS.Tests
{
    /// <summary>
    /// The API in-process on its own Startup, against the stand-ins that .ci/run started.
    /// </summary>
    public class ApiFixture : WebApplicationFactory<Program>
    {
        /// <summary>
        /// Main branch id that NewVisit sends as BranchId; IntakeTests keeps its own constant with
        /// the same value.
        /// </summary>
        private const string Branch = "665000000000000000000301";
        /// <summary>
        /// Bearer token from the first SignedIn call, reused for every later client, so the login
        /// runs once per fixture.
        /// </summary>
        private string _token;
        private HttpClient _client;

        public async Task<HttpClient> SignedIn()
        {
            if (_token == null)
            {
                using var scope = Services.CreateScope();
                // The auth service is resolved from a scope created here and disposed at the end
                // of the block; the login result's Value is taken as the token string.
                _token = (await scope.ServiceProvider.GetRequiredService<IMSAAuthenService>().Login("jdoe", "jdoe@123")).Value;
            }
            // Each call returns a new client carrying the cached token, so a caller can add
            // headers without affecting other clients.
            var client = CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            return client;
        }

        /// <summary>A client signed in as a user registered here with the given roles only.</summary>
        public async Task<HttpClient> SignedInWith(string name, params string[] roles)
        {
            // Registration goes through the shared signed-in client and must come back valid, or
            // Data fails the test before any roles are changed.
            Data(await Post("/api/User/Register", new { username = name, password = "pw@123", fullName = name, email = name + "@x.vn", phoneNo = "0912345678" }));
            using var scope = Services.CreateScope();
            var users = scope.ServiceProvider.GetRequiredService<IUsersRepository>();
            var user = users.GetUserByUserName(name);
            // Replaces whatever roles registration gave with exactly the ones passed; with none,
            // the user has an empty role list, which the sectioning test uses to get 403 answers.
            user.Roles = roles.ToList();
            users.Update(user.Id, user);
            var client = CreateClient();
            // Login comes after Update, so it runs against the stored user with its new roles.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await scope.ServiceProvider.GetRequiredService<IMSAAuthenService>().Login(name, "pw@123")).Value);
            return client;
        }

        public static async Task<JsonElement> Json(HttpResponseMessage response)
        {
            // A non-200 answer fails here before the body is read, so only envelope errors that
            // arrive with status 200 can reach Error.
            Assert.Equal(200, (int)response.StatusCode);
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        /// <summary>
        /// Sends the body as JSON (or as is, when it is already content) with the given client, else
        /// with one signed-in client kept for all tests, and reads the Result.
        /// </summary>
        public async Task<JsonElement> Send(HttpMethod method, string url, object body = null, HttpClient client = null)
        {
            if (client == null)
            {
                // Creates the shared signed-in client on first use and keeps it on the fixture for
                // all later default sends.
                _client ??= await SignedIn();
                client = _client;
            }
            // HttpContent bodies pass through unchanged, any other non-null object is serialized
            // with JsonContent, and null sends no body.
            var request = new HttpRequestMessage(method, url) { Content = body as HttpContent ?? (body == null ? null : JsonContent.Create(body)) };
            return await Json(await client.SendAsync(request));
        }

        public Task<JsonElement> Get(string url, HttpClient client = null) => Send(HttpMethod.Get, url, null, client);
        public Task<JsonElement> Post(string url, object body, HttpClient client = null) => Send(HttpMethod.Post, url, body, client);
        public Task<JsonElement> Put(string url, object body, HttpClient client = null) => Send(HttpMethod.Put, url, body, client);
        public Task<JsonElement> Delete(string url, HttpClient client = null) => Send(HttpMethod.Delete, url, null, client);

        public static JsonElement Data(JsonElement result)
        {
            // The whole result is the assertion message, so a failing test shows the API's errors.
            Assert.True(result.GetProperty("isValid").GetBoolean(), result.ToString());
            return result.GetProperty("jsonData");
        }

        public static string Error(JsonElement result)
        {
            Assert.False(result.GetProperty("isValid").GetBoolean());
            // Only the first entry of errors is read; an empty errors array throws instead of
            // returning a message.
            return result.GetProperty("errors")[0].GetProperty("errorMessage").GetString();
        }

        public static string Id(JsonElement result) => Data(result).GetProperty("id").GetString();

        /// <summary>
        /// A visit saved at the desk of the main branch for a new patient; returns the saved visit
        /// (casestudy, patient, report). The report is left out unless given.
        /// </summary>
        public async Task<JsonElement> NewVisit(string patientCode, string patientsName, string patientsSex, int yob,
            string visitCode = null, string specimensCode = null, object report = null)
        {
            // Case study and patient are both flagged IsDirty; the answer goes through Data, so a
            // refused save fails the calling test here rather than returning.
            return Data(await Post("/api/Visit/Save", new
            {
                CaseStudy = new { IsDirty = true, BranchId = Branch, VisitCode = visitCode, SpecimensCode = specimensCode },
                Patient = new { IsDirty = true, PatientCode = patientCode, PatientsName = patientsName, PatientsSex = patientsSex, YOB = yob },
                Report = report ?? new { IsDirty = false }
            }));
        }
    }

    /// <summary>
    /// Classes marked [Collection("api")] share one ApiFixture instance, and xUnit does not run
    /// tests of one collection in parallel with each other.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
