// A stand-in for the MongoDBMigrations package (not served here): the members that the
// migrations of 001_DPSApi/src/Migrations use, and the runner that the start calls.
using MongoDB.Driver;

namespace MongoDBMigrations
{
    /// <summary>
    /// One step of the database schema; MigrationRunner runs Up once per Version.
    /// </summary>
    public interface IMigration
    {
        Version Version { get; }

        string Name { get; }

        void Up(IMongoDatabase database);

        void Down(IMongoDatabase database);
    }
}
