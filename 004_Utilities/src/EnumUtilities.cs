using System;
using System.ComponentModel;
using System.Reflection;

namespace Utilities
{
    public static class EnumUtilities
    {
        /// <summary>
        /// The Description of the member, else its name.
        /// </summary>
        public static string ToLabelString(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return description == null ? value.ToString() : description.Description;
        }

        /// <summary>
        /// The part of day whose label is given; Am for an unknown label.
        /// </summary>
        public static Constants.PartOfDay GetPartOfDay(string label)
        {
            foreach (Constants.PartOfDay partOfDay in Enum.GetValues(typeof(Constants.PartOfDay)))
            {
                if (ToLabelString(partOfDay) == label)
                {
                    return partOfDay;
                }
            }
            return Constants.PartOfDay.Am;
        }
    }
}
