// Stands in for DataAdaptors.Common.Contracts.Models.ITagAnchor of the maker's outside contracts, which can't be had.
namespace DataAdaptors.Common.Contracts.Models
{
    /// <summary>
    /// An anchor of a tag in a document; 001 only passes it on.
    /// </summary>
    public interface ITagAnchor
    {
    }
}
