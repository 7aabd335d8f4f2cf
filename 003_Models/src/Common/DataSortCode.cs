/*
 * Four nullable integers: a year plus specimen, cassette and cassette-slide orders, any of which
 * may be unset.
 */
namespace Models.Common
{
    public class DataSortCode
    {
        public int? Year { get; set; }
        public int? SpecimenOrder { get; set; }
        public int? CassetteOrder { get; set; }
        public int? CassetteSlideOrder { get; set; }
    }
}
