namespace Repository.IRepository
{
    /// <summary>
    /// Staining step over cassettes, case studies, slides and trays.
    /// </summary>
    public interface IStainingRepository
    {
    }
}
