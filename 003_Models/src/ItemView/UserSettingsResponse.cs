/*
 * Presents a user's layout, theme, key-image limits, branch, two filters and two sorts. The
 * copying constructor fills every value from a UserSettings except Name, which stays null.
 * SetFilterAndSortConfig then sets Name and overwrites the four filter and sort values from a
 * GridFilter. Calling it after construction replaces the user's own filter and sort choices with
 * the rule's but keeps the layout, theme and key-image values.
 */
namespace Models.ItemView
{
    public class UserSettingsResponse
    {
        public int Layout { get; set; }
        public int ThemeType { get; set; }
        public bool UseKeyImageConstraint { get; set; }
        public int KeyImageConstraintWidth { get; set; }
        public int KeyImageConstraintHeight { get; set; }
        public int KeyImagePixelWidth { get; set; }
        public string Name { get; set; }
        public string BranchId { get; set; }
        public RoleFilter RoleFilter1 { get; set; }
        public RoleFilter RoleFilter2 { get; set; }
        public RoleSort RoleSort1 { get; set; }
        public RoleSort RoleSort2 { get; set; }

        public UserSettingsResponse()
        {
        }

        public UserSettingsResponse(UserSettings userSettings)
        {
            Layout = userSettings.Layout;
            ThemeType = userSettings.ThemeType;
            BranchId = userSettings.BranchId;
            UseKeyImageConstraint = userSettings.UseKeyImageConstraint;
            KeyImageConstraintWidth = userSettings.KeyImageConstraintWidth;
            KeyImageConstraintHeight = userSettings.KeyImageConstraintHeight;
            KeyImagePixelWidth = userSettings.KeyImagePixelWidth;
            RoleFilter1 = userSettings.RoleFilter1;
            RoleFilter2 = userSettings.RoleFilter2;
            RoleSort1 = userSettings.RoleSort1;
            RoleSort2 = userSettings.RoleSort2;
        }
        /// <summary>
        /// The filter and sort objects are assigned by reference, so later changes to the rule's
        /// objects show through this response.
        /// </summary>
        public void SetFilterAndSortConfig(GridFilter rule)
        {
            this.Name = rule.Name;
            this.RoleFilter1 = rule.RoleFilter1;
            this.RoleFilter2 = rule.RoleFilter2;
            this.RoleSort1 = rule.RoleSort1;
            this.RoleSort2 = rule.RoleSort2;
        }
    }
}
