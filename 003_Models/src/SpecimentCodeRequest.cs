using static Utilities.Constants;

namespace Models
{
    public class SpecimentCodeRequest : MongoObject
    {
        public int Year { get; set; } // La nam duong lich
        public PathologyTechnique PathologyTechnique { get; set; }
        /// <summary>
        /// Last sequence number issued for this Year and PathologyTechnique.
        /// </summary>
        public int Increment { get; set; } // La so thu tu ban ghi cuoi cung da tao
        public CodeStatus Status { get; set; }
    }
}
