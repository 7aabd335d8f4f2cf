/*
 * Carries a single user id, with no validation attributes applied.
 */
namespace Models.Request
{
    public class RequestListReadyImage
    {
        public string userId { get; set; }
    }
}
