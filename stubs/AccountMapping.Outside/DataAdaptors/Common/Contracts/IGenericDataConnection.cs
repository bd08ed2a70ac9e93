// Stands in for DataAdaptors.Common.Contracts.IGenericDataConnection of the maker's outside contracts, which can't be had.
namespace DataAdaptors.Common.Contracts
{
    /// <summary>
    /// A connection to a data source; 001 only passes it on.
    /// </summary>
    public interface IGenericDataConnection
    {
    }
}
