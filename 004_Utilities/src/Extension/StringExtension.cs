/*
 * Lets IsNullOrEmpty be called on a string variable, even a null one.
 */
namespace Utilities.Extension
{
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
