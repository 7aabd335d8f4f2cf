/*
 * Gathers a database context and the case study, cassette, cassette slide and cassette slide tray
 * repositories into one object. Each is passed to the constructor and kept in a read-only field.
 */
using Repository;
using Repository.IRepository;

namespace Repository.Repository
{
    public class StainingRepository : IStainingRepository
    {
        private readonly IDatabaseContext _context;
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly ICassetteSlideRepository _cassetteSlideRepository;
        private readonly ICassetteSlideTrayRepository _cassetteSlideTrayRepository;

        /// <summary>
        /// The parameters list case study before cassette, the reverse of the field order, so
        /// callers passing arguments by position must follow this parameter order.
        /// </summary>
        public StainingRepository(IDatabaseContext context,
            ICaseStudyRepository caseStudyRepository,
            ICassetteRepository cassetteRepository,
            ICassetteSlideRepository cassetteSlideRepository,
            ICassetteSlideTrayRepository cassetteSlideTrayRepository
            )
        {
            _context = context;
            _caseStudyRepository = caseStudyRepository;
            _cassetteRepository = cassetteRepository;
            _cassetteSlideRepository = cassetteSlideRepository;
            _cassetteSlideTrayRepository = cassetteSlideTrayRepository;
        }
    }
}
