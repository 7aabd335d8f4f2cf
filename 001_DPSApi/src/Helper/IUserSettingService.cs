/*
 * Contract that returns the UserSettingsResponse for a given user id.
 */
#region

using Models.ItemView;

#endregion

namespace DPSApi.Helper
{
    public interface IUserSettingService
    {
        public UserSettingsResponse GetUserSetting(string userId);
    }
}
