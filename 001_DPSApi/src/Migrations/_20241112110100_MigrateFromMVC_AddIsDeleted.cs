/*
 * Backfills a soft-delete flag across the database. For each of 25 collections, Up builds a filter
 * that matches documents with no IsDeleted key, then writes IsDeleted = false into those
 * documents. Documents that already have the key are left unchanged. The collection blocks do not
 * depend on each other and run in the order listed. There is no shared state between them, and
 * nothing needs to run before Up beyond the migration runner supplying the database.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDBMigrations;
using Models;

namespace DPSApi.Migrations
{
    /// <summary>
    /// Holds no fields, so Up and Down depend only on the database handle passed in.
    /// </summary>
    class _20241112110100_MigrateFromMVC_AddIsDeleted : IMigration
    {
        /// <summary>
        /// Version is what the runner records for this step. At 2.0.0 it sits one step below the
        /// role-initialising migration's 2.0.1.
        /// </summary>
        public Version Version => new Version(2, 0, 0);

        /// <summary>
        /// Name is a human-readable label only; no code here branches on it.
        /// </summary>
        public string Name => "Migrate from MVC: Add field IsDeleted";

        /// <summary>
        /// Down does nothing, so rolling back leaves every added IsDeleted = false field in the
        /// documents.
        /// </summary>
        public void Down(IMongoDatabase database)
        {

        }
        /// <summary>
        /// No transaction wraps these updates. If a later UpdateMany throws, the earlier
        /// collections stay updated. Rerunning Up is harmless, because each filter skips documents
        /// that already carry the field.
        /// </summary>
        public void Up(IMongoDatabase database)
        {
            // The string must match the stored collection name. A misspelt name matches no
            // documents, and UpdateMany changes nothing instead of failing.
            var collectionAutoCompleteField = database.GetCollection<AutoCompleteField>("AutoCompleteField");
            // Exists(field, false) matches only documents where the IsDeleted key is absent. For
            // example, {} becomes {IsDeleted: false}, while {IsDeleted: true} is untouched, so
            // existing soft deletes survive. A stored null still counts as present and is also
            // skipped.
            FilterDefinition<AutoCompleteField> filterAutoCompleteField = Builders<AutoCompleteField>.Filter.Exists(en => en.IsDeleted, false);
            // Writing false marks every older record as not deleted, so it is still returned by
            // any query that filters on IsDeleted == false.
            UpdateDefinition<AutoCompleteField> updateDefAutoCompleteField = Builders<AutoCompleteField>.Update.Set(x => x.IsDeleted, false);
            // The UpdateResult, with its matched and modified counts, is discarded, so nothing
            // reports how many documents were backfilled.
            collectionAutoCompleteField.UpdateMany(filterAutoCompleteField, updateDefAutoCompleteField);

            // Same absent-key filter and false value as above; each collection gets its own typed
            // filter and update built from its model class.
            var collectionCaseStudy = database.GetCollection<CaseStudy>("CaseStudy");
            FilterDefinition<CaseStudy> filterCaseStudy = Builders<CaseStudy>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<CaseStudy> updateDefCaseStudy = Builders<CaseStudy>.Update.Set(x => x.IsDeleted, false);
            collectionCaseStudy.UpdateMany(filterCaseStudy, updateDefCaseStudy);

            var collectionColumn = database.GetCollection<Column>("Column");
            FilterDefinition<Column> filterColumn = Builders<Column>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<Column> updateDefColumn = Builders<Column>.Update.Set(x => x.IsDeleted, false);
            collectionColumn.UpdateMany(filterColumn, updateDefColumn);

            var collectionCommonInfo = database.GetCollection<CommonInfo>("CommonInfo");
            FilterDefinition<CommonInfo> filterCommonInfo = Builders<CommonInfo>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<CommonInfo> updateDefCommonInfo = Builders<CommonInfo>.Update.Set(x => x.IsDeleted, false);
            collectionCommonInfo.UpdateMany(filterCommonInfo, updateDefCommonInfo);

            var collectionDraftReport = database.GetCollection<DraftReport>("DraftReport");
            FilterDefinition<DraftReport> filterDraftReport = Builders<DraftReport>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<DraftReport> updateDefDraftReport = Builders<DraftReport>.Update.Set(x => x.IsDeleted, false);
            collectionDraftReport.UpdateMany(filterDraftReport, updateDefDraftReport);

            // Group and GroupRole, on the next block, are separate collections and are backfilled
            // independently.
            var collectionGroup = database.GetCollection<Group>("Group");
            FilterDefinition<Group> filterGroup = Builders<Group>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<Group> updateDefGroup = Builders<Group>.Update.Set(x => x.IsDeleted, false);
            collectionGroup.UpdateMany(filterGroup, updateDefGroup);

            var collectionGroupRole = database.GetCollection<GroupRole>("GroupRole");
            FilterDefinition<GroupRole> filterGroupRole = Builders<GroupRole>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<GroupRole> updateDefGroupRole = Builders<GroupRole>.Update.Set(x => x.IsDeleted, false);
            collectionGroupRole.UpdateMany(filterGroupRole, updateDefGroupRole);

            var collectionKeyImages = database.GetCollection<KeyImages>("KeyImages");
            FilterDefinition<KeyImages> filterKeyImages = Builders<KeyImages>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<KeyImages> updateDefKeyImages = Builders<KeyImages>.Update.Set(x => x.IsDeleted, false);
            collectionKeyImages.UpdateMany(filterKeyImages, updateDefKeyImages);


            // Log records receive the flag on the same terms as the other collections.
            var collectionLogObject = database.GetCollection<LogObject>("LogObject");
            FilterDefinition<LogObject> filterLogObject = Builders<LogObject>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<LogObject> updateDefLogObject = Builders<LogObject>.Update.Set(x => x.IsDeleted, false);
            collectionLogObject.UpdateMany(filterLogObject, updateDefLogObject);

            var collectionMarkType = database.GetCollection<MarkType>("MarkType");
            FilterDefinition<MarkType> filterMarkType = Builders<MarkType>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<MarkType> updateDefMarkType = Builders<MarkType>.Update.Set(x => x.IsDeleted, false);
            collectionMarkType.UpdateMany(filterMarkType, updateDefMarkType);

            // Patient documents that already carry IsDeleted, true or false, keep their current
            // value.
            var collectionPatient = database.GetCollection<Patient>("Patient");
            FilterDefinition<Patient> filterPatient = Builders<Patient>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<Patient> updateDefPatient = Builders<Patient>.Update.Set(x => x.IsDeleted, false);
            collectionPatient.UpdateMany(filterPatient, updateDefPatient);


            var collectionPrintTemplate = database.GetCollection<PrintTemplate>("PrintTemplate");
            FilterDefinition<PrintTemplate> filterPrintTemplate = Builders<PrintTemplate>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<PrintTemplate> updateDefPrintTemplate = Builders<PrintTemplate>.Update.Set(x => x.IsDeleted, false);
            collectionPrintTemplate.UpdateMany(filterPrintTemplate, updateDefPrintTemplate);

            // Report, ReportConfig, ReportLog and ReportVersion are four distinct collections,
            // each with its own UpdateMany call.
            var collectionReport = database.GetCollection<Report>("Report");
            FilterDefinition<Report> filterReport = Builders<Report>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<Report> updateDefReport = Builders<Report>.Update.Set(x => x.IsDeleted, false);
            collectionReport.UpdateMany(filterReport, updateDefReport);

            var collectionReportConfig = database.GetCollection<ReportConfig>("ReportConfig");
            FilterDefinition<ReportConfig> filterReportConfig = Builders<ReportConfig>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<ReportConfig> updateDefReportConfig = Builders<ReportConfig>.Update.Set(x => x.IsDeleted, false);
            collectionReportConfig.UpdateMany(filterReportConfig, updateDefReportConfig);

            var collectionReportLog = database.GetCollection<ReportLog>("ReportLog");
            FilterDefinition<ReportLog> filterReportLog = Builders<ReportLog>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<ReportLog> updateDefReportLog = Builders<ReportLog>.Update.Set(x => x.IsDeleted, false);
            collectionReportLog.UpdateMany(filterReportLog, updateDefReportLog);

            var collectionReportVersion = database.GetCollection<ReportVersion>("ReportVersion");
            FilterDefinition<ReportVersion> filterReportVersion = Builders<ReportVersion>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<ReportVersion> updateDefReportVersion = Builders<ReportVersion>.Update.Set(x => x.IsDeleted, false);
            collectionReportVersion.UpdateMany(filterReportVersion, updateDefReportVersion);

            var collectionSharedCasestudy = database.GetCollection<SharedCasestudy>("SharedCasestudy");
            FilterDefinition<SharedCasestudy> filterSharedCasestudy = Builders<SharedCasestudy>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<SharedCasestudy> updateDefSharedCasestudy = Builders<SharedCasestudy>.Update.Set(x => x.IsDeleted, false);
            collectionSharedCasestudy.UpdateMany(filterSharedCasestudy, updateDefSharedCasestudy);

            var collectionSlides = database.GetCollection<Slides>("Slides");
            FilterDefinition<Slides> filterSlides = Builders<Slides>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<Slides> updateDefSlides = Builders<Slides>.Update.Set(x => x.IsDeleted, false);
            collectionSlides.UpdateMany(filterSlides, updateDefSlides);

            var collectionTemplate = database.GetCollection<Template>("Template");
            FilterDefinition<Template> filterTemplate = Builders<Template>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<Template> updateDefTemplate = Builders<Template>.Update.Set(x => x.IsDeleted, false);
            collectionTemplate.UpdateMany(filterTemplate, updateDefTemplate);

            var collectionTemplateCustom = database.GetCollection<TemplateCustom>("TemplateCustom");
            FilterDefinition<TemplateCustom> filterTemplateCustom = Builders<TemplateCustom>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<TemplateCustom> updateDefTemplateCustom = Builders<TemplateCustom>.Update.Set(x => x.IsDeleted, false);
            collectionTemplateCustom.UpdateMany(filterTemplateCustom, updateDefTemplateCustom);

            // This backfills IsDeleted on User before the 2.0.1 migration edits users; that later
            // step filters on Username and Roles, not IsDeleted.
            var collectionUser = database.GetCollection<User>("User");
            FilterDefinition<User> filterUser = Builders<User>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<User> updateDefUser = Builders<User>.Update.Set(x => x.IsDeleted, false);
            collectionUser.UpdateMany(filterUser, updateDefUser);

            var collectionUserCustomColumn = database.GetCollection<UserCustomColumn>("UserCustomColumn");
            FilterDefinition<UserCustomColumn> filterUserCustomColumn = Builders<UserCustomColumn>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<UserCustomColumn> updateDefUserCustomColumn = Builders<UserCustomColumn>.Update.Set(x => x.IsDeleted, false);
            collectionUserCustomColumn.UpdateMany(filterUserCustomColumn, updateDefUserCustomColumn);

            var collectionUserGroupMapping = database.GetCollection<UserGroupMapping>("UserGroupMapping");
            FilterDefinition<UserGroupMapping> filterUserGroupMapping = Builders<UserGroupMapping>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<UserGroupMapping> updateDefUserGroupMapping = Builders<UserGroupMapping>.Update.Set(x => x.IsDeleted, false);
            collectionUserGroupMapping.UpdateMany(filterUserGroupMapping, updateDefUserGroupMapping);

            var collectionUserRole = database.GetCollection<UserRole>("UserRole");
            FilterDefinition<UserRole> filterUserRole = Builders<UserRole>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<UserRole> updateDefUserRole = Builders<UserRole>.Update.Set(x => x.IsDeleted, false);
            collectionUserRole.UpdateMany(filterUserRole, updateDefUserRole);

            // Last collection. A new collection that needs the flag requires another block like
            // this, since no list or loop drives these updates.
            var collectionUserSettings = database.GetCollection<UserSettings>("UserSettings");
            FilterDefinition<UserSettings> filterUserSettings = Builders<UserSettings>.Filter.Exists(en => en.IsDeleted, false);
            UpdateDefinition<UserSettings> updateDefUserSettings = Builders<UserSettings>.Update.Set(x => x.IsDeleted, false);
            collectionUserSettings.UpdateMany(filterUserSettings, updateDefUserSettings);
        }
    }
}
