/*
 * Defines an order type by name, code, linked mark type id, technique, interval estimate,
 * decalcification and smear types, and an agar gel flag. GetListOrderTypeRequest adds nothing to
 * search and sort.
 */
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request
{
    public class OrderTypeRequest
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string MarkTypeId { get; set; }

        public PathologyTechnique PathologyType { get; set; }

        /// <summary>
        /// No range is enforced here, so zero or negative values pass.
        /// </summary>
        public int IntervalEstimate { get; set; }

        public DecalcificationType DecalcificationType { get; set; }

        public SmearType SmearType { get; set; }

        public bool IsAgarGel { get; set; }

        public string Code { get; set; }
    }

    public class GetListOrderTypeRequest : SearchAndSortRequest
    {
    }
}
