/*
 * Plain string holder for a share record: id, expiry time, hide-info value, token and link.
 */
namespace Models.ItemView
{
    public class SharedCasestudyItem
    {
        public string Id { get; set; }
        public string ExpiredTime { get; set; }
        public string HideInfo { get; set; }
        public string Token { get; set; }
        public string ShareLink { get; set; }

        public SharedCasestudyItem()
        {
        }
    }
}
