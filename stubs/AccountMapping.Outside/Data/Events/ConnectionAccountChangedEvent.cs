// Stands in for Data.Events.ConnectionAccountChangedEvent of the maker's outside contracts, which can't be had.
namespace Data.Events
{
    /// <summary>
    /// Published when the accounts of a connection change; 001 only names it as an event to handle.
    /// </summary>
    public sealed class ConnectionAccountChangedEvent
    {
    }
}
