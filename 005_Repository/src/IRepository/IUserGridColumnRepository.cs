/*
 * Grid column settings per user and GridType.
 */
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IUserGridColumnRepository : IRepository<UserGridColumn>
    {
        UserGridColumn GetByUserAndType(string userId, Constants.GridType type);
    }
}
