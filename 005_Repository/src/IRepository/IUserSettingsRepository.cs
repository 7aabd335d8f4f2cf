/*
 * User settings fetched by user id, with custom column read, update and add calls.
 */
using Models;
using Models.ItemView;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IUserSettingsRepository : IRepository<UserSettings>
    {
        UserSettings SelectByUserId(string userId);
        List<ColumnItem> GetUserCustomColumn(string UserId);
        /// <summary>
        /// Returns an int count or status rather than the updated entity.
        /// </summary>
        int UpdateCustomColumn(UserCustomColumn userCustomColumn);

        int AddColumn(Column column);
    }
}
