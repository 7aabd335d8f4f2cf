/*
 * Saves, for a grid type, either a named export template made of simple columns or a user's column
 * layout.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request
{
    public class UserExportTemplateRequest
    {
        [Required] public string Name { get; set; }

        [Required] public GridType Type { get; set; }

        /// <summary>
        /// Required checks only that the list is not null.
        /// </summary>
        [Required] public List<MSimpleColumn> Columns { get; set; }
    }

    public class UserGridColumnRequest
    {
        [Required] public GridType Type { get; set; }

        [Required] public List<MColumn> Columns { get; set; }
    }
}
