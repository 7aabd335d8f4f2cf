/*
 * Registers Hangfire with MongoDB job storage and starts a background job server inside this
 * process. The Mongo URL from AppSetting:MongoConnectionString supplies both the client and the
 * database name, so that connection string has to name a database.
 */
using Hangfire;
using Hangfire.Console;
using Hangfire.Mongo;
using Hangfire.Mongo.Migration.Strategies;
using Hangfire.Mongo.Migration.Strategies.Backup;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Driver;


namespace DPSApi.Helper
{
    public static class HangfireService
    {
        public static void ConfigureHangfireService(this IServiceCollection services, IConfiguration configuration)
        {
            var builder = new MongoUrlBuilder(configuration.GetValue<string>("AppSetting:MongoConnectionString"));
            var mongoClient = new MongoClient(builder.ToMongoUrl());
            services.AddHangfire(c =>
            {
                c.SetDataCompatibilityLevel(CompatibilityLevel.Version_170)
                    .UseSimpleAssemblyNameTypeSerializer()
                    .UseRecommendedSerializerSettings()
                    .UseConsole();
                // Storage collections take the "hangfire" prefix. An older schema is migrated
                // after its collections are backed up. New queued jobs are found by tailing a
                // notifications collection rather than by polling.
                c.UseMongoStorage(mongoClient, builder.DatabaseName, new MongoStorageOptions
                {
                    CheckQueuedJobsStrategy = CheckQueuedJobsStrategy.TailNotificationsCollection,
                    MigrationOptions = new MongoMigrationOptions
                    {
                        MigrationStrategy = new MigrateMongoMigrationStrategy(),
                        BackupStrategy = new CollectionMongoBackupStrategy()
                    },
                    Prefix = "hangfire",
                    CheckConnection = false
                });
            });

            services.AddHangfireServer(serverOptions =>
            {
                serverOptions.ServerName = "DPS.Hangfire";
            });
        }
    }
}
