using static Utilities.Constants;

namespace Models.Common
{
    /// <summary>
    /// A specimen on the storage wait tray, with the parts of its code used for sorting.
    /// </summary>
    public class SpecimenOnWaitTray
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        public DataSortCode DataSortCode { get; set; }
    }
}
