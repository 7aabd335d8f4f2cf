using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace DPS.Tests
{
    [Collection("api")]
    public class StartTests
    {
        private readonly ApiFixture _api;

        public StartTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task ProtectedRouteAnswersByTokenAndRole()
        {
            Assert.Equal(401, (int)(await _api.CreateClient().GetAsync("/api/Role")).StatusCode);

            var roles = ApiFixture.Data(await _api.Get("/api/Role"));
            Assert.Contains(roles.EnumerateArray(), r => r.GetProperty("name").GetString() == "admin");
        }
    }
}
