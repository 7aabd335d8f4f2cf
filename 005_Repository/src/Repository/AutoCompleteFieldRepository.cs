/*
 * Gives generic MongoDB storage for AutoCompleteField records, with no queries of its own.
 */
namespace Repository.Repository
{
	public class AutoCompleteFieldRepository : GenericRepository<Models.AutoCompleteField>, IRepository.IAutoCompleteFieldRepository
	{
		private readonly IDatabaseContext _context;
		public AutoCompleteFieldRepository(IDatabaseContext context) : base(context)
		{
			_context = context;
		}
	}
}
