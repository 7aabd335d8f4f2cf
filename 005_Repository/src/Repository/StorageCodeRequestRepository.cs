/*
 * Hands out, confirms and withdraws storage codes of the form "<part-of-day label><ddMMyyyy>.<last
 * name>.<NNN>", numbered per calendar day, shift and user last name. RequestStorageCode reads the
 * shift and date from the local clock, stores a Pending request one above the highest increment
 * for that key, and returns the code. ProcessStorageCode and CancelStorageCode parse a code back
 * into day, shift, name and increment. Processing marks the request Used. Cancelling marks it
 * Rejected when a later code exists, or otherwise deletes it along with the rejected codes
 * directly below it. A static lock serialises these within one process.
 */
using System;
using System.Collections.Generic;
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
    public class StorageCodeRequestRepository : GenericRepository<StorageCodeRequest>, IStorageCodeRequestRepository
    {
        /// <summary>
        /// Because the lock is static it is shared by every instance of this repository, but only
        /// within one process.
        /// </summary>
        private static object _locker = new object();

        private readonly IDatabaseContext _context;

        public StorageCodeRequestRepository(IDatabaseContext context)
           : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// CancelStorageCode
        /// </summary>
        public void CancelStorageCode(string code)
        {
            DateTime date;
            Constants.PartOfDay partOfDay;
            string userLastname;
            int increment;
            // A code that cannot be parsed is ignored and nothing is changed.
            if (!TryGetInfo(code, out partOfDay, out date, out userLastname, out increment))
            {
                return;
            }

            lock (_locker)
            {
                // If a later request exists, just mark this request as rejected

                var laterRequest = GetQueryable().Where(en => en.Date == date && (int)en.PartOfDay == (int)partOfDay && en.UserLastName == userLastname && en.Increment > increment).FirstOrDefault();
                // A higher increment for the same day, shift and last name means this number
                // cannot be reused, so the request is only marked Rejected.
                if (laterRequest != null)
                {
                    // The update matches the request by date, shift, last name and increment, the
                    // key that RequestStorageCode numbers by.
                    _context.StorageCodeRequests.UpdateOne(
                    Builders<StorageCodeRequest>.Filter.And(new FilterDefinition<StorageCodeRequest>[]
                    {
                        Builders<StorageCodeRequest>.Filter.Eq(en => en.Date, date),
                        Builders<StorageCodeRequest>.Filter.Eq(en => en.PartOfDay, partOfDay),
                        Builders<StorageCodeRequest>.Filter.Eq(en => en.UserLastName, userLastname),
                        Builders<StorageCodeRequest>.Filter.Eq(en => en.Increment, increment)
                    })
                    , Builders<StorageCodeRequest>.Update.Set(en => en.Status, Constants.CodeStatus.Rejected));
                    return;
                }

                // When we cancel the latest request, we need to delete all rejected

                var last = GetQueryable().Where(en => en.Date == date && (int)en.PartOfDay == (int)partOfDay && en.UserLastName == userLastname && en.Increment == increment).FirstOrDefault();

                // The cancelled code is deleted whatever its status, then each lower increment is
                // deleted while it is Rejected. For example, cancelling 003 with 002 Rejected and
                // 001 Used deletes 003 and 002, and the next request returns 002.
                while (last != null)
                {
                    _context.StorageCodeRequests.DeleteOne(FilterId(last.Id));
                    // The filter reads last.Increment before last is reassigned, so each pass
                    // looks exactly one number lower.
                    last = GetQueryable().Where(en => en.Date == date && (int)en.PartOfDay == (int)partOfDay && en.UserLastName == userLastname && en.Increment == last.Increment - 1 && (int)en.Status == (int)Constants.CodeStatus.Rejected).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Expects three dot-separated parts: a nine-character first part made of a one-character
        /// shift label followed by ddMMyyyy, then the last name, then the increment. A last name
        /// that contains a dot yields more than three parts and fails.
        /// </summary>
        private bool TryGetInfo(string code, out Constants.PartOfDay partOfDay, out DateTime date, out string userLastName, out int increment)
        {
            partOfDay = Constants.PartOfDay.Am;
            increment = 0;
            // These defaults are what the out parameters hold when parsing fails, but every caller
            // here returns on failure without reading them.
            date = DateTime.Now;
            userLastName = "";
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }
            List<string> infoArr = code.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
                                        .Where(en => !string.IsNullOrWhiteSpace(en))
                                        .ToList();
            if (infoArr.Count != 3)
            {
                return false;
            }
            // The increment is parsed as a number, so "007" and "7" both give 7.
            if (!int.TryParse(infoArr[2], out increment))
            {
                return false;
            }
            userLastName = infoArr[1];
            if (infoArr[0].Length != 9)
            {
                return false;
            }

            // The shift label is read from the first character only, matching the single label
            // that RequestStorageCode places before the date.
            partOfDay = EnumUtilities.GetPartOfDay(infoArr[0].Substring(0, 1));
            if (!int.TryParse(infoArr[0].Substring(1, 2), out int day) || !int.TryParse(infoArr[0].Substring(3, 2), out int month) || !int.TryParse(infoArr[0].Substring(5, 4), out int year))
            {
                return false;
            }
            // Digits that form no real date, such as 31022024, make the DateTime constructor throw
            // instead of returning false.
            date = new DateTime(year, month, day).Date;
            return true;
        }

        /// <summary>
        /// ProcessStorageCode
        /// </summary>
        public void ProcessStorageCode(string code)
        {
            Constants.PartOfDay partOfDay;
            DateTime date;
            string userLastName;
            int increment;
            if (!TryGetInfo(code, out partOfDay, out date, out userLastName, out increment))
            {
                return;
            }
            lock (_locker)
            {
                // The matching request is set to Used. If no request matches, UpdateOne changes no
                // document.
                _context.StorageCodeRequests.UpdateOne(
                    Builders<StorageCodeRequest>.Filter.And(new FilterDefinition<StorageCodeRequest>[]
                    {
                        Builders<StorageCodeRequest>.Filter.Eq(en => en.Date, date),
                        Builders<StorageCodeRequest>.Filter.Eq(en => en.PartOfDay, partOfDay),
                        Builders<StorageCodeRequest>.Filter.Eq(en => en.UserLastName, userLastName),
                        Builders<StorageCodeRequest>.Filter.Eq(en => en.Increment, increment)
                    })
                    , Builders<StorageCodeRequest>.Update.Set(en => en.Status, Constants.CodeStatus.Used));
            }
        }

        /// <summary>
        /// RequestStorageCode
        /// </summary>
        public string RequestStorageCode(string userLastname)
        {
            DateTime date;
            Constants.PartOfDay partOfDay;
            lock (_locker)
            {
                var now = DateTime.Now;
                // The shift and date are both taken from the clock while the lock is held, so one
                // request's key comes from a single moment.
                partOfDay = GetCurrentPartOfDay();
                date = now.Date;

                // If no code exists yet for this day, shift and last name, the first increment is
                // 1. Otherwise it is one above the highest stored increment.
                var lastCode = GetQueryable().Where(en => en.Date == date && (int)en.PartOfDay == (int)partOfDay && en.UserLastName == userLastname).OrderByDescending(en => en.Increment)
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
                StorageCodeRequest request = new StorageCodeRequest()
                {
                    UserLastName = userLastname,
                    CreatedDate = now,
                    Increment = increment,
                    IsDeleted = false,
                    Date = date,
                    PartOfDay = partOfDay,
                    ModifiedDate = now,
                    Status = Constants.CodeStatus.Pending,
                    Id = ObjectId.GenerateNewId().ToString()
                };

                _context.StorageCodeRequests.InsertOne(request);
                // The increment is padded to three digits, so 7 becomes "007". Values above 999
                // print in full.
                return EnumUtilities.ToLabelString(partOfDay) + date.ToString("ddMMyyyy") + "." + userLastname + "." + increment.ToString("D3");
            }
        }

        private Constants.PartOfDay GetCurrentPartOfDay()
        {
            // This overload reads the local clock and defers to the overload that takes a time.
            return GetCurrentPartOfDay(DateTime.Now);
        }

        private Constants.PartOfDay GetCurrentPartOfDay(DateTime now)
        {
            // Hours 0 to 11 give Am, 12 to 15 give Afternoon, and 16 to 23 give Pm. For example,
            // 15:59 gives Afternoon and 16:00 gives Pm.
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
