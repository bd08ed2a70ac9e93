// Stands in for Data.IRatDocument of the maker's outside contracts, which can't be had.
namespace Data
{
    /// <summary>
    /// A document of the program; 001 only passes it on.
    /// </summary>
    public interface IRatDocument
    {
    }
}
