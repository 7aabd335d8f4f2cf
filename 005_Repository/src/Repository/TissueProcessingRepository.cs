using Models;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;
using static Utilities.Constants;
using Utilities.Exceptions;
using AppException = Utilities.Exceptions.AppException;

namespace Repository.Repository
{
    /// <summary>
    /// tissueProcessingRepository
    /// </summary>
    public class TissueProcessingRepository : ITissueProcessingRepository
    {
        /// <summary>
        /// mongo database
        /// </summary>
        private readonly IDatabaseContext _context;

        private readonly ICassetteRepository _cassetteRepository;
        private readonly ICassetteBatchRepository _cassetteBatchRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;

        /// <summary>
        /// constructor
        /// </summary>
        public TissueProcessingRepository(IDatabaseContext context,
                                            ICassetteRepository cassetteRepository,
                                            ICaseStudyRepository caseStudyRepository,
                                            ICassetteBatchRepository cassetteBatchRepository)
        {
            _context = context;
            _cassetteRepository = cassetteRepository;
            _caseStudyRepository = caseStudyRepository;
            _cassetteBatchRepository = cassetteBatchRepository;
        }

        /// <summary>
        /// assignCassette
        /// </summary>
        /// <param name="batch"></param>
        /// <returns></returns>
        public CassetteBatch AssignCassette(CassetteBatch batch, List<Cassette> cassettes, string userId, string userFullName)
        {
            // cassetteIds is a lazy projection over the caller's list, evaluated once for the
            // filter and again for AddRange, so the list must not change between the two steps.
            var cassetteIds = cassettes.Select(en => en.Id);
            //Update cassette info
            _context.Cassettes.UpdateMany((Builders<Cassette>.Filter.And(Builders<Cassette>.Filter.In(en => en.Id, cassetteIds), Builders<Cassette>.Filter.Eq(en => en.IsDeleted, false))),
                                            Builders<Cassette>.Update.Set(en => en.CurrentUserId, userId)
                                                .Set(en => en.CurrentUserFullname, userFullName)
                                                .Set(en => en.CassetteBatchId, batch.Id)
                                                .Set(en => en.CassetteBatchCode, batch.Code)
                                            );

            // Ids are appended without checking for duplicates, so assigning a cassette already in
            // this batch lists it twice.
            batch.CassettesIds.AddRange(cassetteIds);
            // The batch is saved only after the cassettes are updated; the two writes are
            // separate, so a failure here leaves cassettes pointing at a batch that does not list
            // them.
            return _cassetteBatchRepository.Update(batch.Id, batch);
        }

        /// <summary>
        /// Releases cassettes from their user and batch and puts them back to status IN; the
        /// batch's own id list is left unchanged by this method.
        /// </summary>
        public void DismissCassette(List<string> listCassetteIds)
        {
            //Update cassette info
            _context.Cassettes.UpdateMany((Builders<Cassette>.Filter.And(Builders<Cassette>.Filter.In(en => en.Id, listCassetteIds), Builders<Cassette>.Filter.Eq(en => en.IsDeleted, false))),
                                            Builders<Cassette>.Update.Set(en => en.CurrentUserId, null)
                                                .Set(en => en.CurrentUserFullname, null)
                                                .Set(en => en.CassetteBatchId, null)
                                                .Set(en => en.CassetteBatchCode, null)
                                                .Set(en => en.Status, CASESTUDY_STATUS.IN)
                                                .Set(en => en.CurrentUserFullname, null));
        }
    }
}
