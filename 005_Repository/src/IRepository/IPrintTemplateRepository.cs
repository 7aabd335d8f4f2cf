using Models;

namespace Repository.IRepository
{
    /// <summary>
    /// Print templates; only the generic operations.
    /// </summary>
    public interface IPrintTemplateRepository : IRepository<PrintTemplate>
    {
    }
}
