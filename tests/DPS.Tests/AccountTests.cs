/*
 * Tests sign-in through the authentication service, resolved per test from a DI scope of the
 * shared API host. The tests check that issued tokens pass the service's own validation and the
 * API's bearer check. They also check that the SSO logins accept RSA-encrypted ids, and that
 * directory registration gives an account whose encrypted id decrypts back to the id passed in.
 * Every failed sign-in must yield null rather than throw, except when the directory itself cannot
 * be reached.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using AccountService;
using Repository;
using Repository.IRepository;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Models;
using Models.Request;
using Newtonsoft.Json.Linq;
using Service.Authen;
using Xunit;

namespace DPS.Tests
{
    /// <summary>
    /// Sign-in through ELRONEXAuthenService against the account directory stand-in (J1).
    /// </summary>
    [Collection("api")]
    public class AccountTests
    {
        /// <summary>
        /// Id of the seeded user jdoe: login results are compared with it, and the SSO tests
        /// encrypt it as their input.
        /// </summary>
        private const string JdoeId = "6650f1a2b3c4d5e6f7a8b9c0";
        private readonly ApiFixture _api;

        public AccountTests(ApiFixture api)
        {
            _api = api;
        }

        /// <summary>
        /// Resolves from the given scope, so scoped services live until the test's using disposes
        /// that scope.
        /// </summary>
        private T Get<T>(IServiceScope scope) => scope.ServiceProvider.GetRequiredService<T>();

        /// <summary>
        /// Encrypts with the SSO public key from AppSettings, which is the form the token-login
        /// methods take for both id and password; RSAEncrypt hands its result back through the ref
        /// string.
        /// </summary>
        private string ForSso(IServiceScope scope, string text)
        {
            var cipher = "";
            Utilities.Utilities.RSAEncrypt(Get<IOptions<AppSettings>>(scope).Value.SSOPublicKey, text, ref cipher);
            return cipher;
        }

        [Fact]
        public async Task LoginGivesTokenTheApiAccepts()
        {
            using var scope = _api.Services.CreateScope();
            var auth = Get<IMSAAuthenService>(scope);
            var token = await auth.Login("jdoe", "jdoe@123");
            Assert.Equal(JdoeId, token.UserId);
            Assert.Contains("admin", token.UserTypes);
            Assert.True(await auth.Validate(token.Value));
            // The second login route takes the same credentials and must also give a token value.
            Assert.NotNull((await auth.LoginElients("jdoe", "jdoe@123")).Value);

            var client = _api.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.Value);
            // A 200 on the role route shows the API accepts the service's token and that jdoe's
            // admin type is enough for it.
            Assert.Equal(200, (int)(await client.GetAsync("/api/Role")).StatusCode);
        }

        [Fact]
        public async Task SsoLoginsFindTheUserByEncryptedId()
        {
            using var scope = _api.Services.CreateScope();
            var auth = Get<IMSAAuthenService>(scope);
            // TokenLogin takes both the id and the password encrypted, and finds the user by the
            // id.
            Assert.Equal("jdoe", (await auth.TokenLogin(ForSso(scope, JdoeId), ForSso(scope, "jdoe@123"))).UserName);
            // SSOTokenLogin takes the cipher once more as Base64 over its UTF-8 bytes, so the
            // string is encoded twice.
            var sso = await auth.SSOTokenLogin(Convert.ToBase64String(Encoding.UTF8.GetBytes(ForSso(scope, JdoeId))));
            Assert.Equal(JdoeId, sso.UserId);
            Assert.True(await auth.Validate(sso.Value));
        }

        [Fact]
        public async Task RegisterCreatesDirectoryAccount()
        {
            using var scope = _api.Services.CreateScope();
            var auth = Get<IMSAAuthenService>(scope);
            // The name is "acc" plus 10 hex characters of a fresh Guid, so reruns against the same
            // directory do not collide.
            var username = "acc" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var accountId = new MongoObject().GenerateId();
            var response = await auth.Register(accountId, new UserRequest { Username = username, Password = "pw@123", Email = username + "@x.vn" });
            // The directory answers with a JSON string whose code is 0 on success.
            Assert.Equal(0, (int)JObject.Parse(response.Body.RegisterAccountResult)["code"]);
            Assert.True(await auth.RegisterSystemAsync(username));

            dynamic found = await auth.GetByUsername(username);
            Assert.Equal(0, (int)found.code);
            var id = "";
            // The directory gives the id encrypted; decrypting it with the configured private key
            // must give the id passed to Register.
            Utilities.Utilities.RSADecrypt(Get<IOptions<AppSettings>>(scope).Value.PrivateKeyXML, (string)found.id, ref id);
            Assert.Equal(accountId, id);
            // An unknown username gives code 1 rather than an exception.
            Assert.Equal(1, (int)((dynamic)await auth.GetByUsername(username + "x")).code);
            // an account of the directory only, with no user here, does not sign in
            Assert.Null(await auth.Login(username, "pw@123"));

            // once added here by its username, it signs in and the API takes its token: it has no
            // role yet, so a route for roles answers 403, not 401
            ApiFixture.Data(await _api.Post("/api/User/Username", new { username }));
            // Only after the POST above does a local user exist, so Login now returns a token
            // instead of null.
            var token = await auth.Login(username, "pw@123");
            var client = _api.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.Value);
            Assert.Equal(403, (int)(await client.GetAsync("/api/Role")).StatusCode);
        }

        [Fact]
        public async Task FailedSignInsGiveNothing()
        {
            using var scope = _api.Services.CreateScope();
            var auth = Get<IMSAAuthenService>(scope);
            Assert.Null(await auth.Login("jdoe", "wrong"));
            Assert.Null(await auth.Login("nobody" + Guid.NewGuid().ToString("N"), "jdoe@123"));
            Assert.Null(await auth.LoginElients("jdoe", "wrong"));
            // The first argument is not a cipher made with the SSO key.
            Assert.Null(await auth.TokenLogin("bm67UYTuQ8jjoBXf", ForSso(scope, "x")));
            // Input that is not valid Base64 must give null, not an exception.
            Assert.Null(await auth.SSOTokenLogin("%%%"));
            // A well-formed id that matches no user, with an empty password.
            Assert.Null(await auth.TokenLogin(ForSso(scope, "000000000000000000000abc"), ""));
            Assert.Null(await auth.TokenLogin(ForSso(scope, JdoeId), ForSso(scope, "wrong")));
            // A token of three dot-separated parts that is not signed must fail validation.
            Assert.False(await auth.Validate("a.b.c"));

            // Built by hand with a SOAP client aimed at a local endpoint the test expects nothing
            // to answer. The repositories still come from the scope, so only the directory link
            // differs.
            var unreachable = new ELRONEXAuthenService(Get<IOptions<AppSettings>>(scope), new AccountServiceSoapClient(new BasicHttpBinding(),
                new EndpointAddress("http://127.0.0.1:9/AccountService.asmx")), Get<IUsersRepository>(scope), Get<IRoleRepository>(scope));
            // Unlike the sign-ins above, a failed registration at the directory surfaces as an
            // exception.
            await Assert.ThrowsAnyAsync<Exception>(() => unreachable.RegisterSystemAsync("jdoe"));
        }
    }
}
