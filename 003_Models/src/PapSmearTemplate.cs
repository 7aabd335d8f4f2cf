/*
 * A stored pap smear template: its name, its code, and its microbody description, conclusion and
 * recommendation texts.
 */
using Models.Request;


namespace Models
{
    public class PapSmearTemplate:MongoObject
    {
        public string MicrobodyDescribe { get; set; } //Mô tả
        public string Conclusion { get; set; }
        public string Recommendation { get; set; } //Đề nghị
        public string Name { get; set; }
        public string Code { get; set; }
        
    }
}
