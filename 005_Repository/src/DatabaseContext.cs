/*
 * Opens a MongoDB client and database and exposes each application collection as a typed
 * IMongoCollection property. The client and database come either from the bound AppSettings or
 * from an explicit connection string and database name, and the second path also tunes the
 * connection pool. Client and Database are get-only and are assigned once, in whichever
 * constructor runs. Each collection property calls GetCollection on Database every time it is read
 * instead of storing the result, and maps a model type to a collection with the same name as that
 * type.
 */
using Microsoft.Extensions.Options;
using Models;
using MongoDB.Driver;
using System;

namespace Repository
{
    public class DatabaseContext : IDatabaseContext
    {
        /// <summary>
        /// Static, so it is shared by all instances. Only the string-based constructor takes it,
        /// which means constructions through that overload run one at a time while the
        /// options-based constructor does not wait on it.
        /// </summary>
        private static readonly object syncLock = new object();

        /// <summary>
        /// Used when AppSettings is bound through options. It takes the connection string and
        /// database name from MongoConnectionString and MongoDatabase and keeps the driver's
        /// default pool settings.
        /// </summary>
        public DatabaseContext(IOptions<AppSettings> settings)
        {
            var client = new MongoClient(settings.Value.MongoConnectionString);
            if (client != null)
            {
                Client = client;
                Database = client.GetDatabase(settings.Value.MongoDatabase);
            }
        }

        /// <summary>
        /// Parses the connection string into settings first and then overrides pool size,
        /// wait-queue size and connect timeout. Because the overrides are applied after parsing,
        /// they replace any matching options written in the connection string.
        /// </summary>
        public DatabaseContext(string connectionString, string dbName)
        {
            var mongoSetting = MongoClientSettings.FromConnectionString(connectionString);
            // Caps the pool at 100 connections, while the wait queue lets a very large number of
            // operations wait for one of those connections.
            mongoSetting.MaxConnectionPoolSize = 100;
            mongoSetting.WaitQueueSize = 1000000;
            // Fails a connection attempt to a server that cannot be reached within 10 seconds.
            mongoSetting.ConnectTimeout = TimeSpan.FromSeconds(10);
            // Client and Database are assigned together inside the lock, so Database always comes
            // from the Client stored on the same instance.
            lock (syncLock)
            {
                Client = new MongoClient(mongoSetting);
                Database = Client.GetDatabase(dbName);
            }
        }

        /// <summary>
        /// The client that Database was obtained from; both are set in the same constructor.
        /// </summary>
        public MongoClient Client { get; }

        /// <summary>  
        ///  Configuring the connection and getting the Database  
        /// </summary>  
        public IMongoDatabase Database { get; }

        /// <summary>
        /// The string argument is the stored collection name. Renaming a property leaves the data
        /// it reads unchanged, but editing the string points the property at a different
        /// collection.
        /// </summary>
        public IMongoCollection<Patient> Patients => Database.GetCollection<Patient>("Patient");

        /// <summary>
        /// The property name is plural, but the collection it reads is the singular "CaseStudy";
        /// only the string decides which collection is used.
        /// </summary>
        public IMongoCollection<CaseStudy> CaseStudys => Database.GetCollection<CaseStudy>("CaseStudy");

        public IMongoCollection<Slides> Slides => Database.GetCollection<Slides>("Slides");

        public IMongoCollection<User> Users => Database.GetCollection<User>("User");

        public IMongoCollection<KeyImages> KeyImages => Database.GetCollection<KeyImages>("KeyImages");

        public IMongoCollection<Group> Groups => Database.GetCollection<Group>("Group");

        public IMongoCollection<UserRole> UserRoles => Database.GetCollection<UserRole>("UserRole");

        public IMongoCollection<UserGroupMapping> UserGroupMappings => Database.GetCollection<UserGroupMapping>("UserGroupMapping");

        public IMongoCollection<GroupRole> GroupRoles => Database.GetCollection<GroupRole>("GroupRole");

        public IMongoCollection<Role> Roles => Database.GetCollection<Role>("Role");

        public IMongoCollection<DraftReport> DraftReports => Database.GetCollection<DraftReport>("DraftReport");

        public IMongoCollection<Report> Reports => Database.GetCollection<Report>("Report");

        public IMongoCollection<ReportConfig> ReportConfigs => Database.GetCollection<ReportConfig>("ReportConfig");
        public IMongoCollection<ReportVersion> ReportVersions => Database.GetCollection<ReportVersion>("ReportVersion");
        public IMongoCollection<ReportLog> ReportLogs => Database.GetCollection<ReportLog>("ReportLog"); 
        public IMongoCollection<Template> Templates => Database.GetCollection<Template>("Template");
        public IMongoCollection<TemplateCustom> TemplateCustoms => Database.GetCollection<TemplateCustom>("TemplateCustom");
        /// <summary>
        /// From here on several properties are named in the singular like their model type, but
        /// each still reads the collection named in its string.
        /// </summary>
        public IMongoCollection<PrintTemplate> PrintTemplate => Database.GetCollection<PrintTemplate>("PrintTemplate");
        public IMongoCollection<LogObject> LogObject => Database.GetCollection<LogObject>("LogObject");
        public IMongoCollection<Annotation> Annotation => Database.GetCollection<Annotation>("Annotation");
        public IMongoCollection<UserSettings> UserSettings => Database.GetCollection<UserSettings>("UserSettings");
        public IMongoCollection<SharedCasestudy> SharedCasestudy => Database.GetCollection<SharedCasestudy>("SharedCasestudy");
        public IMongoCollection<MarkType> MarkType => Database.GetCollection<MarkType>("MarkType");
        public IMongoCollection<UserCustomColumn> UserCustomColumn => Database.GetCollection<UserCustomColumn>("UserCustomColumn");
        public IMongoCollection<Column> Column => Database.GetCollection<Column>("Column");
        public IMongoCollection<AutoUploadObject> AutoUploadObject => Database.GetCollection<AutoUploadObject>("AutoUploadObject");
        public IMongoCollection<FileAUItem> FileAUItem => Database.GetCollection<FileAUItem>("FileAUItem");
        public IMongoCollection<AutoCompleteField> AutoCompleteField => Database.GetCollection<AutoCompleteField>("AutoCompleteField");
        public IMongoCollection<CommonInfo> CommonInfo => Database.GetCollection<CommonInfo>("CommonInfo");
        public IMongoCollection<PrintKeyImage> PrintKeyImage => Database.GetCollection<PrintKeyImage>("PrintKeyImage");
        public IMongoCollection<SpecimentCodeRequest> SpecimentCodeRequests => Database.GetCollection<SpecimentCodeRequest>("SpecimentCodeRequest");
        public IMongoCollection<Cassette> Cassettes => Database.GetCollection<Cassette>("Cassette");        
        public IMongoCollection<CassetteSlide> CassetteSlides => Database.GetCollection<CassetteSlide>("CassetteSlide");
        public IMongoCollection<CassetteSlideTray> CassetteSlideTrays => Database.GetCollection<CassetteSlideTray>("CassetteSlideTray");
        public IMongoCollection<EmbeddingSession> EmbeddingSessions => Database.GetCollection<EmbeddingSession>("EmbeddingSession");
        public IMongoCollection<StorageCodeRequest> StorageCodeRequests => Database.GetCollection<StorageCodeRequest>("StorageCodeRequest");
        public IMongoCollection<CassetteBatch> CassetteBatchs => Database.GetCollection<CassetteBatch>("CassetteBatch");
        public IMongoCollection<CassetteTimeline> CassetteTimelines => Database.GetCollection<CassetteTimeline>("CassetteTimeline");
        public IMongoCollection<CassetteSlideTimeline> CassetteSlideTimelines => Database.GetCollection<CassetteSlideTimeline>("CassetteSlideTimeline");
        public IMongoCollection<Biomarker> Biomarkers => Database.GetCollection<Biomarker>("Biomarker");
        public IMongoCollection<ReducingAgent> ReducingAgents => Database.GetCollection<ReducingAgent>("ReducingAgent");
        public IMongoCollection<FreezeSession> FreezeSessions => Database.GetCollection<FreezeSession>("FreezeSession");
        public IMongoCollection<CassetteSlideWaitTray> CassetteSlideWaitTrays => Database.GetCollection<CassetteSlideWaitTray>("CassetteSlideWaitTray");
        public IMongoCollection<Specimen> Specimens => Database.GetCollection<Specimen>("Specimen");
        public IMongoCollection<SpecimenTimeline> SpecimenTimelines => Database.GetCollection<SpecimenTimeline>("SpecimenTimeline");
        public IMongoCollection<RequestStorageCollection> RequestStorageCollections => Database.GetCollection<RequestStorageCollection>("RequestStorageCollection");
        public IMongoCollection<StorageCollectionCodeRequest> StorageCollectionCodeRequests => Database.GetCollection<StorageCollectionCodeRequest>("StorageCollectionCodeRequest");
        public IMongoCollection<StorageNotification> StorageNotifications => Database.GetCollection<StorageNotification>("StorageNotification");
        public IMongoCollection<UserStorageNotification> UserStorageNotifications => Database.GetCollection<UserStorageNotification>("UserStorageNotification");
        public IMongoCollection<ICD10> ICD10s => Database.GetCollection<ICD10>("ICD10");
        public IMongoCollection<StorageTray> StorageTrays => Database.GetCollection<StorageTray>("StorageTray");
        public IMongoCollection<StorageWaitTray> StorageWaitTrays => Database.GetCollection<StorageWaitTray>("StorageWaitTray");
    }
}
