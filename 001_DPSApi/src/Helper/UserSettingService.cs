/*
 * Builds one user's settings answer by reading the stored settings and wrapping them in a
 * UserSettingsResponse. Only when the user has not chosen a custom config does it overlay the
 * filter and sort config of a group grid rule. The three repositories are read in order: the
 * user's settings, then the user's group ids, then the enabled rules for those ids.
 */
using System.Linq;
using Models;
using Models.ItemView;
using Repository.IRepository;

namespace DPSApi.Helper
{
    /// <summary>
    /// A user's settings; without a custom config, the filters and sorts come from the first enabled
    /// grid rule of the user's groups (lowest priority first).
    /// </summary>
    public class UserSettingService : IUserSettingService
    {
        private readonly IUserSettingsRepository _userSettingsRepository;
        private readonly IUserGroupMappingRepository _userGroupMappingRepository;
        private readonly IGridFilterRepository _gridFilterRepository;

        public UserSettingService(IUserSettingsRepository userSettingsRepository, IUserGroupMappingRepository userGroupMappingRepository, IGridFilterRepository gridFilterRepository)
        {
            _userSettingsRepository = userSettingsRepository;
            _userGroupMappingRepository = userGroupMappingRepository;
            _gridFilterRepository = gridFilterRepository;
        }

        public UserSettingsResponse GetUserSetting(string userId)
        {
            // A user with no stored settings gets a new object that carries only the UserId, so
            // the response is never built from null.
            var settings = _userSettingsRepository.SelectByUserId(userId) ?? new UserSettings { UserId = userId };
            var response = new UserSettingsResponse(settings);
            if (!settings.UseCustomConfig)
            {
                var groupIds = _userGroupMappingRepository.GetGroupIdsByUserId(userId);
                // Only the first rule in the order the repository returns is used; any later
                // enabled rules are ignored.
                var rule = _gridFilterRepository.GetEnableByGroupIds(groupIds).FirstOrDefault();
                // With no groups or no enabled rule, the response keeps only what the settings
                // gave it.
                if (rule != null)
                {
                    response.SetFilterAndSortConfig(rule);
                }
            }
            return response;
        }
    }
}
