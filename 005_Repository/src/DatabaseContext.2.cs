using Microsoft.Extensions.Options;
using Models;
using MongoDB.Driver;
using System;

using System.Collections.Concurrent;



namespace Repository
{
    /// <summary>
    /// Creates one MongoClient per instance and exposes every collection in the database as a typed
    /// property.
    /// </summary>
    public class DatabaseContext : IDatabaseContext
    {

        /// <summary>  
        ///  Configuring the connection and getting the Database  
        /// </summary>  
        public IMongoDatabase Database { get; }
        public MongoClient Client { get; }
        public IMongoCollection<Patient> Patients { get; }
        public IMongoCollection<CaseStudy> CaseStudys { get; }
        public IMongoCollection<Slides> Slides { get; }
        public IMongoCollection<User> Users { get; }
        public IMongoCollection<KeyImages> KeyImages { get; }
        public IMongoCollection<Group> Groups { get; }
        public IMongoCollection<UserRole> UserRoles { get; }
        public IMongoCollection<UserGroupMapping> UserGroupMappings { get; }
        public IMongoCollection<GroupRole> GroupRoles { get; }
        public IMongoCollection<Role> Roles { get; }
        public IMongoCollection<DraftReport> DraftReports { get; }
        public IMongoCollection<Report> Reports { get; }
        public IMongoCollection<ReportConfig> ReportConfigs { get; }
        public IMongoCollection<ReportVersion> ReportVersions { get; }
        public IMongoCollection<ReportLog> ReportLogs { get; }
        public IMongoCollection<Template> Templates { get; }
        public IMongoCollection<TemplateCustom> TemplateCustoms { get; }
        public IMongoCollection<PrintTemplate> PrintTemplate { get; }
        public IMongoCollection<LogObject> LogObject { get; }
        public IMongoCollection<Annotation> Annotation { get; }
        public IMongoCollection<UserSettings> UserSettings { get; }
        public IMongoCollection<SharedCasestudy> SharedCasestudy { get; }
        public IMongoCollection<MarkType> MarkType { get; }
        public IMongoCollection<AutoUploadObject> AutoUploadObject { get; }
        public IMongoCollection<FileAUItem> FileAUItem { get; }
        public IMongoCollection<UserCustomColumn> UserCustomColumn { get; }
        public IMongoCollection<Column> Column { get; }
        public IMongoCollection<AutoCompleteField> AutoCompleteField { get; }
        public IMongoCollection<CommonInfo> CommonInfo { get; }
        public IMongoCollection<PrintKeyImage> PrintKeyImage { get; }
        public IMongoCollection<SpecimentCodeRequest> SpecimentCodeRequests { get; }
        public IMongoCollection<Cassette> Cassettes { get; }
        public IMongoCollection<CassetteSlide> CassetteSlides { get; }
        public IMongoCollection<CassetteSlideTray> CassetteSlideTrays { get; }
        public IMongoCollection<EmbeddingSession> EmbeddingSessions { get; }
        public IMongoCollection<StorageCodeRequest> StorageCodeRequests { get; }
        public IMongoCollection<CassetteBatch> CassetteBatchs { get; }
        public IMongoCollection<CassetteTimeline> CassetteTimelines { get; }
        public IMongoCollection<CassetteSlideTimeline> CassetteSlideTimelines { get; }
        public IMongoCollection<Biomarker> Biomarkers { get; }
        public IMongoCollection<ReducingAgent> ReducingAgents { get; }
        public IMongoCollection<FreezeSession> FreezeSessions { get; }
        public IMongoCollection<CassetteSlideWaitTray> CassetteSlideWaitTrays { get; }

        public IMongoCollection<Specimen> Specimens { get; }
        public IMongoCollection<SpecimenTimeline> SpecimenTimelines { get; }
        public IMongoCollection<RequestStorageCollection> RequestStorageCollections { get; }
        public IMongoCollection<StorageCollectionCodeRequest> StorageCollectionCodeRequests { get; }
        public IMongoCollection<StorageNotification> StorageNotifications { get; }
        public IMongoCollection<UserStorageNotification> UserStorageNotifications { get; }
        public IMongoCollection<ICD10> ICD10s { get; }
        public IMongoCollection<StorageTray> StorageTrays { get; }
        public IMongoCollection<StorageWaitTray> StorageWaitTrays { get; }




        /// <summary>
        /// The lock is static, so constructions across all instances are serialized.
        /// </summary>
        private static readonly object syncLock = new object();   
        public DatabaseContext(string connectionString, string dbName)
        {
            var MongoUrl = connectionString;
            var mongoSetting = new MongoClientSettings();
            mongoSetting.ConnectionMode = ConnectionMode.Automatic;
            mongoSetting.Server = new MongoServerAddress(MongoUrl);
            // Allows up to 100 pooled connections per client. Each DatabaseContext instance has
            // its own client and therefore its own pool.
            mongoSetting.MaxConnectionPoolSize = 100;
            // A very large wait queue means callers queue for a pooled connection instead of
            // failing quickly when all 100 are busy.
            mongoSetting.WaitQueueSize = 1000000;
            // A server that cannot be reached fails the connect attempt after 10 seconds.
            mongoSetting.ConnectTimeout = TimeSpan.FromSeconds(10);
            lock (syncLock)
            {
                Client = new MongoClient(mongoSetting);
                // GetDatabase and GetCollection do not contact the server, so construction
                // succeeds even when the database is down.
                Database = Client.GetDatabase(dbName);
                Patients = Database.GetCollection<Patient>("Patient");
                CaseStudys = Database.GetCollection<CaseStudy>("CaseStudy");
                Slides = Database.GetCollection<Slides>("Slides");
                KeyImages = Database.GetCollection<KeyImages>("KeyImages");
                // The collection names below are the stored names and must match other code that
                // opens collections by string, such as "User" in UsersRepository.
                Users = Database.GetCollection<User>("User");
                Users = Database.GetCollection<User>("User");
                Groups = Database.GetCollection<Group>("Group");
                UserRoles = Database.GetCollection<UserRole>("UserRole");
                UserGroupMappings = Database.GetCollection<UserGroupMapping>("UserGroupMapping");
                GroupRoles = Database.GetCollection<GroupRole>("GroupRole");
                Roles = Database.GetCollection<Role>("Role");
                DraftReports = Database.GetCollection<DraftReport>("DraftReport");
                Reports = Database.GetCollection<Report>("Report");
                ReportConfigs = Database.GetCollection<ReportConfig>("ReportConfig");
                ReportVersions = Database.GetCollection<ReportVersion>("ReportVersion");
                Templates = Database.GetCollection<Template>("Template");
                // This is a plural collection name, unlike most neighbours. Renaming it would
                // point at an empty collection.
                TemplateCustoms = Database.GetCollection<TemplateCustom>("TemplateCustoms");
                ReportLogs = Database.GetCollection<ReportLog>("ReportLog");
                PrintTemplate = Database.GetCollection<PrintTemplate>("PrintTemplate");
                LogObject = Database.GetCollection<LogObject>("LogObject");
                Annotation = Database.GetCollection<Annotation>("Annotation");
                UserSettings = Database.GetCollection<UserSettings>("UserSettings");
                SharedCasestudy = Database.GetCollection<SharedCasestudy>("SharedCasestudy");
                MarkType = Database.GetCollection<MarkType>("MarkType");
                AutoUploadObject = Database.GetCollection<AutoUploadObject>("AutoUploadObject");
                FileAUItem = Database.GetCollection<FileAUItem>("FileAUItem");
                CommonInfo = Database.GetCollection<CommonInfo>("CommonInfo");
                AutoCompleteField = Database.GetCollection<AutoCompleteField>("AutoCompleteField");
                Column = Database.GetCollection<Column>("Column");
                UserCustomColumn = Database.GetCollection<UserCustomColumn>("UserCustomColumn");
                PrintKeyImage = Database.GetCollection<PrintKeyImage>("PrintKeyImage");
                // This is also plural, unlike its neighbours.
                SpecimentCodeRequests = Database.GetCollection<SpecimentCodeRequest>("SpecimentCodeRequests");
                Cassettes = Database.GetCollection<Cassette>("Cassette");
                CassetteSlides = Database.GetCollection<CassetteSlide>("CassetteSlide");
                CassetteSlideTrays = Database.GetCollection<CassetteSlideTray>("CassetteSlideTray");
                EmbeddingSessions = Database.GetCollection<EmbeddingSession>("EmbeddingSession");
                StorageCodeRequests = Database.GetCollection<StorageCodeRequest>("StorageCodeRequest");
                CassetteBatchs = Database.GetCollection<CassetteBatch>("CassetteBatch");
                CassetteTimelines = Database.GetCollection<CassetteTimeline>("CassetteTimeline");
                CassetteSlideTimelines = Database.GetCollection<CassetteSlideTimeline>("CassetteSlideTimeline");
                Biomarkers = Database.GetCollection<Biomarker>("Biomarker");
                ReducingAgents = Database.GetCollection<ReducingAgent>("ReducingAgent");
                FreezeSessions = Database.GetCollection<FreezeSession>("FreezeSession");
                CassetteSlideWaitTrays = Database.GetCollection<CassetteSlideWaitTray>("CassetteSlideWaitTray");
                Specimens = Database.GetCollection<Specimen>("Specimen");
                SpecimenTimelines = Database.GetCollection<SpecimenTimeline>("SpecimenTimeline");
                RequestStorageCollections = Database.GetCollection<RequestStorageCollection>("RequestStorageCollection");
                StorageCollectionCodeRequests = Database.GetCollection<StorageCollectionCodeRequest>("StorageCollectionCodeRequest");
                StorageNotifications = Database.GetCollection<StorageNotification>("StorageNotification");
                UserStorageNotifications = Database.GetCollection<UserStorageNotification>("UserStorageNotification");
                ICD10s = Database.GetCollection<ICD10>("ICD10");
                StorageTrays = Database.GetCollection<StorageTray>("StorageTray");
                StorageWaitTrays = Database.GetCollection<StorageWaitTray>("StorageWaitTray");
            }
        }
    }
}
