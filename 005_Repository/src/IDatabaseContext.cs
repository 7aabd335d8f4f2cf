/*
 * Defines one MongoDB database, its client, and a typed collection handle for each stored model,
 * so repositories reach every collection through a single object. Repositories get the handles
 * here instead of opening collections themselves, and some of them read several collections
 * through it. UsersRepository, for example, reads users from its own base collection but walks
 * roles, group roles and user-group mappings through this context. Property names mix plural and
 * singular forms, so callers must use each name exactly as declared.
 */
using Models;
using MongoDB.Driver;

namespace Repository
{
    public interface IDatabaseContext
    {
        /// <summary>
        /// UsersRepository's string-based constructor reads this to open its "User" collection
        /// directly.
        /// </summary>
        IMongoDatabase Database { get; }
        /// <summary>
        /// The client is exposed next to the database for code that needs the connection itself
        /// rather than one database.
        /// </summary>
        MongoClient Client { get; }
        IMongoCollection<Patient> Patients { get; }
        IMongoCollection<CaseStudy> CaseStudys { get; }
        IMongoCollection<Slides> Slides { get; }
        IMongoCollection<User> Users { get; }
        IMongoCollection<KeyImages> KeyImages { get; }
        IMongoCollection<Group> Groups { get; }
        IMongoCollection<UserRole> UserRoles { get; }
        /// <summary>
        /// UsersRepository.GetListUserIDByGroupId queries these mappings to turn a group id into
        /// user ids.
        /// </summary>
        IMongoCollection<UserGroupMapping> UserGroupMappings { get; }
        /// <summary>
        /// GetUsersByRole reads this to find the groups that hold a role, then resolves their
        /// members through UserGroupMappings.
        /// </summary>
        IMongoCollection<GroupRole> GroupRoles { get; }
        /// <summary>
        /// Roles are matched by Name here, and the matching role's Id is what GroupRoles entries
        /// point to.
        /// </summary>
        IMongoCollection<Role> Roles { get; }
        IMongoCollection<DraftReport> DraftReports { get; }
        IMongoCollection<Report> Reports { get; }
        IMongoCollection<ReportConfig> ReportConfigs { get; }
        IMongoCollection<ReportVersion> ReportVersions { get; }
        IMongoCollection<ReportLog> ReportLogs { get; }
        IMongoCollection<Template> Templates { get; }
        IMongoCollection<TemplateCustom> TemplateCustoms { get; }
        IMongoCollection<PrintTemplate> PrintTemplate { get; }
        IMongoCollection<LogObject> LogObject { get; }
        IMongoCollection<Annotation> Annotation { get; }
        IMongoCollection<UserSettings> UserSettings { get; }
        IMongoCollection<SharedCasestudy> SharedCasestudy { get; }
        IMongoCollection<MarkType> MarkType { get; }
        IMongoCollection<AutoUploadObject> AutoUploadObject { get; }
        IMongoCollection<FileAUItem> FileAUItem { get; }

        IMongoCollection<UserCustomColumn> UserCustomColumn { get; }
        IMongoCollection<Column> Column { get; }

        IMongoCollection<AutoCompleteField> AutoCompleteField { get; }
        IMongoCollection<CommonInfo> CommonInfo { get; }
        IMongoCollection<PrintKeyImage> PrintKeyImage { get; }
        IMongoCollection<SpecimentCodeRequest> SpecimentCodeRequests { get; }
        IMongoCollection<Cassette> Cassettes { get; }
        IMongoCollection<CassetteSlide> CassetteSlides { get; }
        IMongoCollection<CassetteSlideTray> CassetteSlideTrays { get; }
        IMongoCollection<EmbeddingSession> EmbeddingSessions { get; }
        IMongoCollection<StorageCodeRequest> StorageCodeRequests { get; }
        IMongoCollection<CassetteBatch> CassetteBatchs { get; }
        IMongoCollection<CassetteTimeline> CassetteTimelines { get; }
        IMongoCollection<CassetteSlideTimeline> CassetteSlideTimelines { get; }
        IMongoCollection<Biomarker> Biomarkers { get; }
        IMongoCollection<ReducingAgent> ReducingAgents { get; }
        IMongoCollection<FreezeSession> FreezeSessions { get; }
        IMongoCollection<CassetteSlideWaitTray> CassetteSlideWaitTrays { get; }

        IMongoCollection<Specimen> Specimens { get; }
        IMongoCollection<SpecimenTimeline> SpecimenTimelines { get; }
        IMongoCollection<RequestStorageCollection> RequestStorageCollections { get; }
        IMongoCollection<StorageCollectionCodeRequest> StorageCollectionCodeRequests { get; }
        IMongoCollection<StorageNotification> StorageNotifications { get; }
        /// <summary>
        /// UserStorageNotificationRepository pages this collection per user and builds read-flag
        /// updates for it.
        /// </summary>
        IMongoCollection<UserStorageNotification> UserStorageNotifications { get; }
        IMongoCollection<ICD10> ICD10s { get; }
        IMongoCollection<StorageTray> StorageTrays { get; }
        IMongoCollection<StorageWaitTray> StorageWaitTrays { get; }
    }
}
