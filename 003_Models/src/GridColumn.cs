/*
 * Stores the column layout for one grid type as a list of columns.
 */
using System.Collections.Generic;
using Utilities;

namespace Models
{
    public class GridColumn : MongoObject
    {
        public Constants.GridType Type { get; set; }
        public List<MColumn> Columns { get; set; }
    }
}
