// Stands in for Common.Events.IHandles<T> of the maker's outside contracts, which can't be had.
namespace Common.Events
{
    /// <summary>
    /// Marks a handler of events of type T; 001 only extends it.
    /// </summary>
    public interface IHandles<T>
    {
    }
}
