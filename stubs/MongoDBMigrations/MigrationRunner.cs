// A stand-in for the MongoDBMigrations package: runs the migrations of an assembly once each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Driver;

namespace MongoDBMigrations
{
    public static class MigrationRunner
    {
        /// <summary>
        /// Each applied migration is recorded here under its version, so it never runs again.
        /// </summary>
        public const string CollectionName = "_migrations";

        /// <summary>
        /// Runs Up of every IMigration class in the assembly whose version is not recorded yet, in
        /// Version order, and records each one after its Up succeeds.
        /// </summary>
        public static void Run(IMongoDatabase database, Assembly assembly)
        {
            IMongoCollection<BsonDocument> applied = database.GetCollection<BsonDocument>(CollectionName);
            HashSet<string> done = new HashSet<string>(applied.Find(FilterDefinition<BsonDocument>.Empty)
                .ToList().Select(d => d["_id"].AsString));
            IEnumerable<IMigration> migrations = assembly.GetTypes()
                .Where(t => typeof(IMigration).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (IMigration)Activator.CreateInstance(t, true))
                .OrderBy(m => m.Version);
            foreach (IMigration migration in migrations)
            {
                string version = migration.Version.ToString();
                if (done.Contains(version))
                    continue;
                migration.Up(database);
                applied.InsertOne(new BsonDocument
                {
                    { "_id", version },
                    { "name", migration.Name },
                    { "appliedAt", DateTime.UtcNow }
                });
            }
        }
    }
}
