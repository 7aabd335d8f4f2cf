/*
 * Holds application configuration as plain settable properties, which are supplied through
 * IOptions<AppSettings>; DatabaseContext reads MongoConnectionString and MongoDatabase from it to
 * open its MongoDB client and database.
 */
namespace Repository
{
    /// <summary>
    /// Plain property bag with no validation: every property except AllowOldCasestudyInNewDPS
    /// starts at its type default (null, 0 or false) when configuration does not set it.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Read by DatabaseContext's options-based constructor to create its MongoClient, and
        /// MongoDatabase names the database opened on that client.
        /// </summary>
        public string MongoConnectionString { get; set; }
        public string MongoDatabase { get; set; }
        public string SystemId { get; set; }
        public string PrivateKeyXML { get; set; }
        public string ELRONEXPublicKeyXML { get; set; }
        public string SSOPublicKey { get; set; }

        public string SSOPrivateKey { get; set; }

        public string ELRONEXLoginPage { get; set; }
        public string ELRONEXLogoutPage { get; set; }
        public string RedisConnectionString { get; set; }
        public string RedisChannelString { get; set; }
        public string AccountServiceUrl { get; set; }
        public string ProcesePdfFile { get; set; }
        public string FileDirectory { get; set; }
        public string WebRootPath { get; set; }
        /// <summary>
        /// Kept as a string, so any code that enforces an upload limit has to parse it itself.
        /// </summary>
        public string FileUploadSize { get; set; }
        public string Server { get; set; }
        /// <summary>
        /// These integer timeouts stay 0 when configuration does not set them.
        /// </summary>
        public int WaitProcessingTimeoutMS { get; set; }
        public int WaitCreatingThumbTimeoutMS { get; set; }
        public int FileTimeoutMS { get; set; }
        public string Title { get; set; }
        public string HospitalName { get; set; }
        public bool IsReturnResult { get; set; }
        public string PACSServerApi { get; set; }
        public bool HISUseHTML { get; set; }
        public string HISName { get; set; }
        public string DefaultHISDoctorName { get; set; }
        public string DefaultHISDoctorId { get; set; }
        public string Secret { get; set; }
        public string FireBaseNotificationsUrl { get; set; }
        public string FireBaseNotificationsUrl2 { get; set; }
        public string FireBaseSenderId { get; set; }
        public string FireBaseServerKey { get; set; }
        public string FireBaseRealTimeDB { get; set; }
        public string ModuleAIUrl { get; set; }
        public string AITempFolder { get; set; }
        public bool IsConnectAI { get; set; }
        public string Host { get; set; }
        public string AIUsername { get; set; }
        public string AIPassword { get; set; }
        public string HodoResultUrl { get; set; }
        public string DefaultBranchId { get; set; }
        public string DefaultBranchName { get; set; }
        public string DPSUrl { get; set; }
        public string DefaultHISTechnicianId { get; set; }
        public string DefaultHISTechnicianName { get; set; }
        public string GroqTranscriptionAPI { get; set; }
        public string GroqTranscriptionKey { get; set; }
        public string FFMpegPath { get; set; }
        /// <summary>
        /// The only property with an initializer, so it stays true unless configuration sets it to
        /// false.
        /// </summary>
        public bool AllowOldCasestudyInNewDPS { get; set; } = true;
        public string OrderFacilityFields { get; set; }
    }

}
