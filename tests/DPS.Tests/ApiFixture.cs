using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using DPSApi;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Service.Authen;
using Xunit;

namespace DPS.Tests
{
    /// <summary>
    /// The API in-process on its own Startup, against the stand-ins that .ci/run started.
    /// </summary>
    public class ApiFixture : WebApplicationFactory<Program>
    {
        private string _token;

        public async Task<HttpClient> SignedIn()
        {
            if (_token == null)
            {
                using var scope = Services.CreateScope();
                _token = (await scope.ServiceProvider.GetRequiredService<IMSAAuthenService>().Login("jdoe", "jdoe@123")).Value;
            }
            var client = CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            return client;
        }

        public static async Task<JsonElement> Json(HttpResponseMessage response)
        {
            Assert.Equal(200, (int)response.StatusCode);
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
