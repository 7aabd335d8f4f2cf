/*
 * Hands out, confirms and withdraws specimen codes of the form "NNNNNN.yy". Each pathology
 * technique has one sequence per calendar year, and the techniques listed in
 * histoplasmosisCodeTechniques share the Histoplasmosis sequence. RequestSpecimentCode stores a
 * Pending request numbered one above the highest stored increment. ProcessSpecimentCode marks a
 * code Used. CancelSpecimentCode either marks a code Rejected or deletes it together with the run
 * of rejected codes just below it, so later requests reuse those numbers. A static lock serialises
 * all three within one process.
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

namespace Repository.Repository
{
    public class SpecimentCodeRequestRepository : GenericRepository<SpecimentCodeRequest>, ISpecimentCodeRequestRepository
    {
        private readonly IDatabaseContext _context;

        public SpecimentCodeRequestRepository(IDatabaseContext context)
           : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// CancelSpecimentCode
        /// </summary>
        public void CancelSpecimentCode(Constants.PathologyTechnique pathology, string code)
        {
            int year;
            int increment;
            // A code that cannot be parsed is ignored and the database is left untouched.
            if (!TryGetInfo(code, out year, out increment))
            {
                return;
            }
            // Cancelling must look in the same shared sequence that RequestSpecimentCode wrote to,
            // so grouped techniques are mapped to Histoplasmosis first.
            if (histoplasmosisCodeTechniques.Contains(pathology))
            {
                pathology = Constants.PathologyTechnique.Histoplasmosis;
            }

            // Holding the lock keeps the check for later codes and the deletes from interleaving
            // with a request or another cancel in this process.
            lock (_locker)
            {
                // If a later request exists, just mark this request as rejected

                var laterRequest = GetQueryable().Where(en => (int)en.PathologyTechnique == (int)pathology && en.Year == year && en.Increment > increment).FirstOrDefault();
                // If a higher number already exists in the same technique and year, this number
                // cannot be handed out again. The request is therefore only marked Rejected and
                // stays stored.
                if (laterRequest != null)
                {
                    // The update matches the request by technique, year and increment, the same
                    // key that RequestSpecimentCode numbers by.
                    _context.SpecimentCodeRequests.UpdateOne(
                    Builders<SpecimentCodeRequest>.Filter.And(new FilterDefinition<SpecimentCodeRequest>[]
                    {
                        Builders<SpecimentCodeRequest>.Filter.Eq(en => en.PathologyTechnique, pathology),
                        Builders<SpecimentCodeRequest>.Filter.Eq(en => en.Year, year),
                        Builders<SpecimentCodeRequest>.Filter.Eq(en => en.Increment, increment)
                    })
                    , Builders<SpecimentCodeRequest>.Update.Set(en => en.Status, Constants.CodeStatus.Rejected));
                    return;
                }

                // When we cancel the latest request, we need to delete all rejected

                var last = GetQueryable().Where(en => (int)en.PathologyTechnique == (int)pathology && en.Year == year && en.Increment == increment).FirstOrDefault();

                // The cancelled code is deleted whatever its status, then the loop steps down one
                // increment at a time while the next code is Rejected. For example, with 5
                // Rejected, 6 Rejected and 7 cancelled, it deletes 7, 6 and 5, stops at a Used 4,
                // and the next request returns 5.
                while (last != null)
                {
                    _context.SpecimentCodeRequests.DeleteOne(FilterId(last.Id));
                    // The filter reads last.Increment before last is reassigned, so each pass
                    // looks exactly one number lower.
                    last = GetQueryable().Where(en => (int)en.PathologyTechnique == (int)pathology && en.Year == year && en.Increment == last.Increment - 1 && (int)en.Status == (int)Constants.CodeStatus.Rejected).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Parses "increment.year": "000042.24" gives increment 42 and year 2024, while a
        /// four-digit year is kept as written. It returns false for an empty code, a code that does
        /// not have exactly two parts, or a part that is not numeric.
        /// </summary>
        private bool TryGetInfo(string code, out int year, out int increment)
        {
            year = 0;
            increment = 0;
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }
            // Empty and whitespace parts are dropped, so "42..24" still splits into two parts.
            List<string> infoArr = code.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
                                        .Where(en => !string.IsNullOrWhiteSpace(en))
                                        .ToList();
            if (infoArr.Count != 2)
            {
                return false;
            }
            if (!int.TryParse(infoArr[0], out increment) || !int.TryParse(infoArr[1], out year))
            {
                return false;
            }
            if (year < 100)
            {
                year = year + 2000;
            }
            return true;
        }

        /// <summary>
        /// ProcessSpecimentCode
        /// </summary>
        public void ProcessSpecimentCode(Constants.PathologyTechnique pathology, string code)
        {
            int year;
            int increment;
            if (!TryGetInfo(code, out year, out increment))
            {
                return;
            }
            // Grouped techniques are mapped to Histoplasmosis so that the update finds the request
            // stored under the shared sequence.
            if (histoplasmosisCodeTechniques.Contains(pathology))
            {
                pathology = Constants.PathologyTechnique.Histoplasmosis;
            }
            lock (_locker)
            {
                // The request matching technique, year and increment is set to Used. If nothing
                // matches, UpdateOne changes no document.
                _context.SpecimentCodeRequests.UpdateOne(
                    Builders<SpecimentCodeRequest>.Filter.And(new FilterDefinition<SpecimentCodeRequest>[]
                    {
                        Builders<SpecimentCodeRequest>.Filter.Eq(en => en.PathologyTechnique, pathology),
                        Builders<SpecimentCodeRequest>.Filter.Eq(en => en.Year, year),
                        Builders<SpecimentCodeRequest>.Filter.Eq(en => en.Increment, increment)
                    })
                    , Builders<SpecimentCodeRequest>.Update.Set(en => en.Status, Constants.CodeStatus.Used));
            }
        }

        /// <summary>
        /// Because the lock is static it is shared by every instance of this repository, but only
        /// within one process.
        /// </summary>
        private static object _locker = new object();

        /// <summary>
        /// Techniques whose codes are issued, processed and cancelled under Histoplasmosis.
        /// </summary>
        private static readonly List<Constants.PathologyTechnique> histoplasmosisCodeTechniques = new List<Constants.PathologyTechnique>() {
            Constants.PathologyTechnique.Histoplasmosis,
            Constants.PathologyTechnique.ImmunohistochemistryMorphologyDecalcification,
            Constants.PathologyTechnique.MorphologyDecalcification,
            Constants.PathologyTechnique.ImmunohistochemistryMorphology,
            Constants.PathologyTechnique.Morphology
        };

        /// <summary>
        /// RequestSpecimentCode
        /// </summary>
        public string RequestSpecimentCode(Constants.PathologyTechnique pathology)
        {
            int year;
            // The lock makes reading the highest increment and inserting the next one a single
            // step within this process, so two callers cannot receive the same number.
            lock (_locker)
            {
                // The sequence year comes from the local clock, so codes restart at 1 when the
                // year changes.
                var now = DateTime.Now;
                year = now.Year;

                var queryable = GetQueryable();


                // These techniques share one sequence stored under Histoplasmosis; other
                // techniques keep their own. Each sequence restarts each year.
                if (histoplasmosisCodeTechniques.Contains(pathology))
                {
                    pathology = Constants.PathologyTechnique.Histoplasmosis;
                }
                queryable = queryable.Where(en => (int)en.PathologyTechnique == (int)pathology && en.Year == year);

                // If no request exists yet for this technique and year, the first code is 1.
                // Otherwise it is one above the highest stored increment, Rejected ones included.
                var lastCode = queryable.OrderByDescending(en => en.Increment)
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
                SpecimentCodeRequest request = new SpecimentCodeRequest()
                {
                    PathologyTechnique = pathology,
                    CreatedDate = now,
                    Increment = increment,
                    IsDeleted = false,
                    Year = year,
                    ModifiedDate = now,
                    Status = Constants.CodeStatus.Pending,
                    Id = ObjectId.GenerateNewId().ToString()
                };

                _context.SpecimentCodeRequests.InsertOne(request);
                // For increment 42 in 2024 this returns "000042.24". Increments above 999999 print
                // with more than six digits.
                return Get6String(increment) + "." + now.ToString("yy");
            }
        }

        private string Get6String(int increment)
        {
            return string.Format("{0:D6}", increment);
        }
    }
}
