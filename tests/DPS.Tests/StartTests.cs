/*
 * Checks two start-up behaviours of the API host shared through ApiFixture: a protected route
 * refuses an anonymous client but answers the fixture's signed-in calls, and a grid-column
 * migration, run straight against a throwaway MongoDB database, leaves one live MainHistoPathology
 * config.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DPSApi;
using Microsoft.Extensions.DependencyInjection;
using Models;
using MongoDB.Driver;
using MongoDBMigrations;
using Repository;
using Utilities;
using Xunit;

namespace DPS.Tests
{
    /// <summary>
    /// Joining the "api" collection lets these tests share one ApiFixture with the other classes in
    /// it, and xUnit runs that collection's tests one after another.
    /// </summary>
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

        [Fact]
        public void GridColumnMigrationLeavesOneLiveConfig()
        {
            var client = _api.Services.GetRequiredService<IDatabaseContext>().Database.Client;
            var name = "MigrationTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var grids = client.GetDatabase(name).GetCollection<GridColumn>("GridColumn");
            // Seeds one deleted and two live configs, so a single live one afterwards shows the
            // migration collapsed the duplicates.
            grids.InsertMany(new[] { true, false, false }.Select(deleted => new GridColumn { Type = Constants.GridType.MainHistoPathology, IsDeleted = deleted }));
            // The migration class is loaded by its full name from the API assembly and run
            // directly, bypassing any migration runner.
            var migration = (IMigration)Activator.CreateInstance(typeof(Startup).Assembly.GetType("DPSApi.Migrations._20241210093000_UpdateGridColumns_MainHistoPathology"));
            migration.Up(client.GetDatabase(name));
            Assert.Single(grids.Find(g => g.Type == Constants.GridType.MainHistoPathology && !g.IsDeleted).ToList());
            client.DropDatabase(name);
        }
    }
}
