using Models;

namespace Repository.IRepository
{
    /// <summary>
    /// Slides waiting for a tray; only the generic operations.
    /// </summary>
    public interface ICassetteSlideWaitTrayRepository : IRepository<CassetteSlideWaitTray>
    {
    }
}
