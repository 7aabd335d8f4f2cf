using Models;

namespace Repository.IRepository
{
    /// <summary>
    /// Auto-complete fields; only the generic operations.
    /// </summary>
    public interface IAutoCompleteFieldRepository : IRepository<AutoCompleteField>
    {
    }
}
