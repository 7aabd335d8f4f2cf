/*
 * Adds a form-type filter, Main by default, to paging, keyword and sort fields.
 */
using static Utilities.Constants;

namespace Models.Request
{
    public class GetListFormRequest : SearchAndSortRequest
    {
        public FormType FormType { get; set; } = FormType.Main;
    }
}
