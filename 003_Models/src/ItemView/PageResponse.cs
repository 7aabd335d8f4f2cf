namespace Models.ItemView
{
    /// <summary>
    /// One page of a list: the items in Data and the count of all matches in Total.
    /// </summary>
    public class PageResponse
    {
        public int Total { get; set; }
        public object Data { get; set; }

        public PageResponse()
        {
        }

        public PageResponse(int total, object data)
        {
            Total = total;
            Data = data;
        }
    }
}
