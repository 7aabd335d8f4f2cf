/*
 * Initialises roles for one user, then repairs Role documents with a blank Name. The name is
 * recovered from a raw lowercase field, and each repaired role is given a new code above the
 * current maximum. Roles that stay nameless are soft-deleted.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDBMigrations;
using Models;
using System.Linq;
using Utilities;

namespace DPSApi.Migrations
{
    class _20241112114000_MigrateFromMVC_InitRoles2User : IMigration
    {
        public Version Version => new Version(2, 0, 1);

        public string Name => "Migrate from MVC: init role to JDoe";

        public void Down(IMongoDatabase database)
        {

        }
        public void Up(IMongoDatabase database)
        {
            var collectionUser = database.GetCollection<User>("User");
            // Matches Username exactly "jdoe" and only when the Roles key is absent. A user whose
            // Roles is already set, even to an empty list, is not overwritten.
            FilterDefinition<User> filterUser = Builders<User>.Filter.And(
                Builders<User>.Filter.Eq(en => en.Username, "jdoe"),
                Builders<User>.Filter.Exists(en => en.Roles, false)
            );
            UpdateDefinition<User> updateDefUser = Builders<User>.Update.Set(x => x.Roles, UserUtilities.ListRoles());
            collectionUser.UpdateMany(filterUser, updateDefUser);

            var collectionRoles = database.GetCollection<Role>("Role");
            var roles = collectionRoles.Find(Builders<Role>.Filter.Empty).ToList();
            // The maximum is taken over all roles, including soft-deleted ones, so new codes never
            // reuse an existing code.
            var max = roles.Max(en => en.Code);
            foreach (var role in roles)
            {
                // Roles that already have a non-blank Name are skipped entirely.
                if (string.IsNullOrWhiteSpace(role.Name))
                {
                    // The lowercase "name" value is used only when it is a BSON string; any other
                    // type is ignored.
                    if(role.ExtraElements.Contains("name") && role.ExtraElements["name"].IsString)
                    {
                        role.Name = role.ExtraElements["name"].AsString;
                    }
                    if (string.IsNullOrWhiteSpace(role.Name) || !roles.Any(en => en.Name == role.Name))
                    {
                        // Sets IsDeleted instead of removing the document.
                        collectionRoles.UpdateOne(Builders<Role>.Filter.Eq(en => en.Id, role.Id), Builders<Role>.Update.Set(x => x.IsDeleted, true));//delete
                        continue;
                    }
                    // For example, if max is 5, two recovered roles get codes 6 and 7 in loop
                    // order.
                    collectionRoles.UpdateOne(Builders<Role>.Filter.Eq(en => en.Id, role.Id), Builders<Role>.Update.Set(en => en.Name, role.Name).Set(en => en.Code, ++max));//update
                }
            }
        }
    }
}
