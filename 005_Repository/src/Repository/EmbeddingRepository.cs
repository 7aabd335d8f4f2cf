/*
 * Runs a cassette batch through its embedding step, storing EmbeddingSession records through the
 * generic repository. StartSession records a session for the batch and marks each of the batch's
 * cassettes with the current user's id and full name. CompleteEmbedding takes that session and
 * batch back and loads the batch's cassettes and their case studies. It rejects the batch unless
 * every cassette is PROCESSED. It then deletes the session and bulk-writes the next status to the
 * cassettes and to early-stage case studies, clearing their current user.
 */
using MongoDB.Driver;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Models;
using System;

namespace Repository.Repository
{
    public class EmbeddingRepository : GenericRepository<EmbeddingSession>, IEmbeddingRepository
    {
        private readonly IDatabaseContext _context;
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly ICassetteBatchRepository _cassetteBatchRepository;
        public EmbeddingRepository(IDatabaseContext context,
            ICaseStudyRepository caseStudyRepository,
            ICassetteBatchRepository cassetteBatchRepository,
            ICassetteRepository cassetteRepository
            ) : base(context)
        {
            _context = context;
            _caseStudyRepository = caseStudyRepository;
            _cassetteRepository = cassetteRepository;
            _cassetteBatchRepository = cassetteBatchRepository;
        }

        public void StartSession(CassetteBatch batch, string currentUserId, string currentUserFullname)
        {
            // The session keeps only the batch id and user id; the full name is written to the
            // cassettes alone.
            Add(new EmbeddingSession { CassetteBatchId = batch.Id,UserId = currentUserId });
            // One UpdateMany claims every cassette listed in the batch, so other screens can show
            // who holds them.
            _context.Cassettes.UpdateMany(Builders<Cassette>.Filter.In(en=>en.Id, batch.CassettesIds),
                        Builders<Cassette>.Update.Set(en => en.CurrentUserId, currentUserId)
                        .Set(en => en.CurrentUserFullname, currentUserFullname));
        }

        public void CompleteEmbedding(EmbeddingSession session, CassetteBatch batch)
        {
            var cassettes = _cassetteRepository.GetQueryable().Where(en => batch.CassettesIds.Contains(en.Id)).ToList();
            // Any cassette not yet PROCESSED aborts the whole completion with MDataException
            // before anything is written or deleted.
            var faultCassette = cassettes.FirstOrDefault(en => en.Status != Constants.CASESTUDY_STATUS.PROCESSED);
            if (faultCassette != null) throw new MDataException("Trạng thái của cassette " + faultCassette.Code + " không hợp lệ");
            List<string> listStudyId = cassettes.Select(en => en.StudyId).Distinct().ToList();
            IQueryable<CaseStudy> listCaseStudy = _caseStudyRepository.GetQueryable().Where(en => listStudyId.Contains(en.Id));
            // Only the four fields both loops need are fetched, in one query.
            var listCaseStudyFiltered = listCaseStudy.Select(en => new { en.Id, en.PathologyTechnique, en.CurrentUserId ,en.CsStatus}).ToList();
            
            List<WriteModel<Cassette>> listCassetteAction = new List<WriteModel<Cassette>>();
            foreach (var cassette in cassettes)
            {
                // Every cassette's StudyId must match a loaded case study, or First throws.
                var currentCaseStudy = listCaseStudyFiltered.First(en => en.Id == cassette.StudyId);
                var cassetteFilter = Builders<Cassette>.Filter.Eq(en => en.Id, cassette.Id);
                // The next status depends on the case study's technique, so cassettes of different
                // studies in one batch can move to different statuses.
                UpdateOneModel<Cassette> updateOneCassette = new UpdateOneModel<Cassette>(cassetteFilter,
                    Builders<Cassette>.Update
                        .Set(en => en.Status, PathologyUtilities.GetRegularNextStatus(currentCaseStudy.PathologyTechnique, Constants.CASESTUDY_STATUS.PROCESSED))
                        .Set(en => en.CurrentUserId, null)
                        .Set(en => en.CurrentUserFullname, null));
                listCassetteAction.Add(updateOneCassette);
            }
            List<WriteModel<CaseStudy>> listCaseStudyAction = new List<WriteModel<CaseStudy>>();
            foreach (var caseStudy in listCaseStudyFiltered)
            {
                // Case studies already past PREPROCESSED keep their status and current user; only
                // earlier ones are advanced.
                if ((int)caseStudy.CsStatus <= (int)Constants.CASESTUDY_STATUS.PREPROCESSED)
                {
                    var caseStudyFilter = Builders<CaseStudy>.Filter.Eq(en => en.Id, caseStudy.Id);
                    UpdateOneModel<CaseStudy> updateOneCaseStudy = new UpdateOneModel<CaseStudy>(caseStudyFilter, 
                    Builders<CaseStudy>.Update
                        .Set(en => en.CsStatus, (int)PathologyUtilities.GetRegularNextStatus(caseStudy.PathologyTechnique, Constants.CASESTUDY_STATUS.PROCESSED))
                        .Set(en => en.CurrentUserId, null)
                        .Set(en => en.CurrentUserFullname, null));
                    listCaseStudyAction.Add(updateOneCaseStudy);
                }
            }
            // The session is removed before the two separate bulk writes run.
            Delete(session);
            // The count checks skip BulkWrite calls on empty lists, which the MongoDB driver
            // rejects.
            if (listCassetteAction.Count > 0) _context.Cassettes.BulkWrite(listCassetteAction);
            if (listCaseStudyAction.Count > 0) _context.CaseStudys.BulkWrite(listCaseStudyAction);
        }


    }
}
