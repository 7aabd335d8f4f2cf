/*
 * Creates storage collection codes under a static lock that serialises reading the last increment
 * and adding the next one within one process. NH codes are numbered per day and shift and begin
 * with the shift label. Every other type draws from one daily sequence without a shift and begins
 * with the type's label. The code then continues with ddMMyyyy, a dot and the unpadded increment.
 */
using System;
using Utilities;
using Repository.IRepository;
using Models;
using MongoDB.Driver.Linq;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using log4net;

namespace Repository.Repository
{
    public class StorageCollectionCodeRequestRepository : GenericRepository<StorageCollectionCodeRequest>, IStorageCollectionCodeRequestRepository
    {
        private static object _locker = new object();
        private static readonly ILog log = LogManager.GetLogger(typeof(StorageCollectionCodeRequest));

        public StorageCollectionCodeRequestRepository(IDatabaseContext context) : base(context)
        {
        }

        public string CreateStorageCollectionCode(Constants.STORAGE_COLLECTION_TYPE storageCollectionType = Constants.STORAGE_COLLECTION_TYPE.NH)
        {
            lock (_locker)
            {
                string code = "";
                DateTime now = DateTime.Now;
                // GetCurrentPartOfDay always returns a value, so for NH the shift is set and the
                // null branch on the next lines never adds anything.
                Constants.PartOfDay? partOfDay = GetCurrentPartOfDay(now);
                var date = now.Date;
                var query = GetQueryable();
                if (storageCollectionType == Constants.STORAGE_COLLECTION_TYPE.NH)
                {
                    // NH numbering is keyed by day and shift, so each shift restarts at 1.
                    query = query.Where(en => en.Date == date && en.PartOfDay == partOfDay && en.StorageCollectionType == Constants.STORAGE_COLLECTION_TYPE.NH);
                    code += partOfDay.HasValue ? Utilities.EnumUtilities.ToLabelString(partOfDay.Value) : null;
                } else
                {
                    // This filter matches every non-NH type, so two different non-NH types on the
                    // same day receive 1 and 2 from one shared counter.
                    query = query.Where(en => en.Date == date && en.StorageCollectionType != Constants.STORAGE_COLLECTION_TYPE.NH);
                    // Non-NH requests are stored without a shift so that they do not depend on the
                    // time of day.
                    partOfDay = null;
                    code += Utilities.EnumUtilities.ToLabelString(storageCollectionType);
                }

                // With no earlier request in the chosen sequence the increment is 1; otherwise it
                // is one above the highest stored increment.
                var lastCode = query.OrderByDescending(en => en.Increment)
                                        .FirstOrDefault();
                int increment = 1;
                if (lastCode == null)
                {
                    increment = 1;
                }
                else
                {
                    increment = lastCode.Increment + 1;
                }

                StorageCollectionCodeRequest newStorageCollectionCode = new StorageCollectionCodeRequest
                {
                    Increment = increment,
                    IsDeleted = false,
                    Date = date,
                    PartOfDay = partOfDay,
                    StorageCollectionType = storageCollectionType,
                };
                // The date and increment in the code are read from the entity that Add returns.
                newStorageCollectionCode = Add(newStorageCollectionCode);
                // The increment is not padded: 12 gives "12".
                code += newStorageCollectionCode.Date.ToString("ddMMyyyy") + "." + newStorageCollectionCode.Increment.ToString();
                return code;
            }
        }

        private Constants.PartOfDay GetCurrentPartOfDay(DateTime now)
        {
            // Hours 0 to 11 give Am, 12 to 15 give Afternoon, and 16 to 23 give Pm, the same split
            // used for storage codes.
            if (now.Hour >= 12)
            {
                if (now.Hour >= 16) // PM Shift: 16:00 to 23:59
                {
                    return Constants.PartOfDay.Pm;
                }
                else
                {
                    return Constants.PartOfDay.Afternoon;
                }
            }
            else
            {
                // AM Shift: 00:00 to 11:59
                return Constants.PartOfDay.Am;
            }
        }
    }
}
