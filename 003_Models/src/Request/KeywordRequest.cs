/*
 * Pairs a search keyword with a list of device tokens.
 */
using System.Collections.Generic;

namespace Models.Request
{
    public class KeywordRequest
    {
        public string Keyword { get; set; }
        public List<string> deviceToken { get; set; }
    }
}
