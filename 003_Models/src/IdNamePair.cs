namespace Models
{
    /// <summary>
    /// An id with a display name, for pick lists.
    /// </summary>
    public class IdNamePair<TId, TName>
    {
        public TId Id { get; set; }
        public TName Name { get; set; }

        public IdNamePair()
        {
        }

        public IdNamePair(TId id, TName name)
        {
            Id = id;
            Name = name;
        }
    }
}
