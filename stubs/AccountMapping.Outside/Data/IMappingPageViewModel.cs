// Stands in for the IMappingPageViewModel interface of the maker's outside contracts, which can't be had.
namespace Data
{
    /// <summary>
    /// A mapping page's view model; 001 only extends it.
    /// </summary>
    public interface IMappingPageViewModel
    {
    }
}
