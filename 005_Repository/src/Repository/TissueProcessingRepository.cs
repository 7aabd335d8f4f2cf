/*
 * Coordinates a tissue-processing session across three collections: the session record, the
 * cassette batch that embeds a copy of it, and the cassettes that point back to the batch.
 * StartSession creates a batch and a NOT_START session and then claims the cassettes through
 * AssignCassette. StartTissueProcessing moves the session to COUNTING, and
 * CompleteTissueProcessing moves it to OVER; CancelSession removes it. Each step that changes the
 * session saves it twice, once through this repository's Update and once into the batch's
 * TissueProcessingData, so that both copies stay alike. Cassette fields such as current user,
 * batch id and code, and status are changed in bulk with UpdateMany filters rather than loaded one
 * by one.
 */
using Models;
using Models.Request.TissueProcessing;
using Models.Response.TissueProcessing;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;
using Utilities;
using static Utilities.Constants;
using Utilities.Exceptions;
using AppException = Utilities.Exceptions.AppException;

namespace Repository.Repository
{
    /// <summary>
    /// tissueProcessingRepository
    /// </summary>
    public class TissueProcessingRepository : GenericRepository<TissueProcessingData>, ITissueProcessingRepository
    {
        /// <summary>
        /// mongo database
        /// </summary>
        private readonly IDatabaseContext _context;

        /// <summary>
        /// Collaborating repositories used to load cassettes and studies and to create, update and
        /// delete batches.
        /// </summary>
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ICassetteBatchRepository _cassetteBatchRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;

        /// <summary>
        /// constructor
        /// </summary>
        public TissueProcessingRepository(IDatabaseContext context,
                                            ICassetteRepository cassetteRepository,
                                            ICaseStudyRepository caseStudyRepository,
                                            ICassetteBatchRepository cassetteBatchRepository) : base(context)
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
            // The Select is lazy, so it is enumerated twice, once for the filter and once for
            // AddRange.
            var cassetteIds = cassettes.Select(en => en.Id);
            //Update cassette info
            _context.Cassettes.UpdateMany((Builders<Cassette>.Filter.And(Builders<Cassette>.Filter.In(en => en.Id, cassetteIds), Builders<Cassette>.Filter.Eq(en => en.IsDeleted, false))),
                                            Builders<Cassette>.Update.Set(en => en.CurrentUserId, userId)
                                                .Set(en => en.CurrentUserFullname, userFullName)
                                                .Set(en => en.CassetteBatchId, batch.Id)
                                                .Set(en => en.CassetteBatchCode, batch.Code)
                                            );

            // Every passed id is appended to the batch, including ids whose cassette the filter
            // above skipped because it is deleted.
            batch.CassettesIds.AddRange(cassetteIds);
            return _cassetteBatchRepository.Update(batch.Id, batch);
        }

        /// <summary>
        /// Detaches the listed non-deleted cassettes from any batch and user and puts them back to
        /// the IN status; ids that match nothing are ignored.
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

        /// <summary>
        /// Opens a not yet started session on a new batch of the cassettes' technique and holds the
        /// cassettes for the user; the controller has already checked them.
        /// </summary>
        public StartTissueProcessingSessionResponse StartSession(StartTissueProcessingSessionRequest request, string userId, string userFullName)
        {
            // The request must carry at least one cassette, because First throws on an empty
            // sequence.
            var cassettes = _cassetteRepository.GetByIds(request.CassettesIds);
            // The technique of the batch comes only from the first cassette's study, so all
            // cassettes are expected to share it.
            var study = _caseStudyRepository.GetById(cassettes.First().StudyId);
            var batch = _cassetteBatchRepository.Add(_cassetteBatchRepository.CreateCassetteBatch(request.Offset, study.PathologyTechnique));
            // The stored session is attached to the in-memory batch before AssignCassette, whose
            // Update call hands that batch, with its session, to the batch repository.
            batch.TissueProcessingData = Add(new TissueProcessingData
            {
                Status = SESSION_STATUS.NOT_START,
                CassetteBatchId = batch.Id,
                CassetteBatchCode = batch.Code,
                UserId = userId
            });
            AssignCassette(batch, cassettes, userId, userFullName);
            return new StartTissueProcessingSessionResponse { ConflictCassetteCode = new List<string>() };
        }

        /// <summary>
        /// Releases the batch's cassettes that the user holds, then deletes the session and the
        /// batch.
        /// </summary>
        public void CancelSession(TissueProcessingData session, CassetteBatch batch, string userId)
        {
            // Only cassettes still held by this user are released; cassettes held by someone else
            // keep their batch fields. Unlike DismissCassette, status is left unchanged.
            _context.Cassettes.UpdateMany(Builders<Cassette>.Filter.And(Builders<Cassette>.Filter.In(en => en.Id, batch.CassettesIds), Builders<Cassette>.Filter.Eq(en => en.CurrentUserId, userId)),
                                            Builders<Cassette>.Update.Set(en => en.CurrentUserId, null)
                                                .Set(en => en.CurrentUserFullname, null)
                                                .Set(en => en.CassetteBatchId, null)
                                                .Set(en => en.CassetteBatchCode, null));
            // The session and the batch are deleted after the cassettes are released, using the
            // in-memory batch's id list.
            Delete(session);
            _cassetteBatchRepository.Delete(batch);
        }

        /// <summary>
        /// Starts the countdown of the batch's session and moves its cassettes to the next step.
        /// </summary>
        public void StartTissueProcessing(StartTissueProcessingRequest request, string userId, string userFullName)
        {
            // The session is found by its batch id; if several sessions share it, the first one
            // returned is used.
            var session = GetQueryable().FirstOrDefault(en => en.CassetteBatchId == request.CassetteBatchId);
            var batch = _cassetteBatchRepository.GetById(request.CassetteBatchId);
            if (session == null || batch == null)
            {
                throw new MDataException("Không tìm thấy phiên");
            }
            // StartTime is stamped in local time here, and CompleteTissueProcessing subtracts it
            // from DateTime.Now to get the elapsed time.
            session.Status = SESSION_STATUS.COUNTING;
            session.Mode = request.Mode;
            session.CountDownSecond = request.CountDownSecond;
            session.StartTime = DateTime.Now;
            session.UserId = userId;
            Update(session.Id, session);
            // Mirrors the updated session into the batch document so that readers of either one
            // see COUNTING.
            _context.CassetteBatchs.UpdateOne(en => en.Id == batch.Id, Builders<CassetteBatch>.Update.Set(en => en.TissueProcessingData, session));

            // The cassettes move to the regular status that follows CASSETTE_COMPLETE for the
            // batch's technique, and they stay held by the user who started the countdown.
            var nextStatus = PathologyUtilities.GetRegularNextStatus(batch.PathologyTechnique, CASESTUDY_STATUS.CASSETTE_COMPLETE);
            _context.Cassettes.UpdateMany(Builders<Cassette>.Filter.And(Builders<Cassette>.Filter.In(en => en.Id, batch.CassettesIds), Builders<Cassette>.Filter.Eq(en => en.IsDeleted, false)),
                                            Builders<Cassette>.Update.Set(en => en.Status, nextStatus)
                                                .Set(en => en.CurrentUserId, userId)
                                                .Set(en => en.CurrentUserFullname, userFullName));
        }

        /// <summary>
        /// Ends the session and leaves the batch's cassettes processed and free, ready for
        /// embedding.
        /// </summary>
        public void CompleteTissueProcessing(TissueProcessingData session, CassetteBatch batch)
        {
            session.Status = SESSION_STATUS.OVER;
            // The elapsed seconds are truncated to an int; for example, a start at 10:00:00 and a
            // completion at 10:45:30.9 give 2730.
            session.CountTimePass = (int)(DateTime.Now - session.StartTime).TotalSeconds;
            Update(session.Id, session);
            _context.CassetteBatchs.UpdateOne(en => en.Id == batch.Id, Builders<CassetteBatch>.Update.Set(en => en.TissueProcessingData, session));
            // Non-deleted cassettes become PROCESSED and have no current user, but they keep their
            // batch id and code.
            _context.Cassettes.UpdateMany(Builders<Cassette>.Filter.And(Builders<Cassette>.Filter.In(en => en.Id, batch.CassettesIds), Builders<Cassette>.Filter.Eq(en => en.IsDeleted, false)),
                                            Builders<Cassette>.Update.Set(en => en.Status, CASESTUDY_STATUS.PROCESSED)
                                                .Set(en => en.CurrentUserId, null)
                                                .Set(en => en.CurrentUserFullname, null));
        }
    }
}
