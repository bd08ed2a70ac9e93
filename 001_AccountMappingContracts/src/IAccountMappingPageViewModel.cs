/*
 * Defines the contract for a mapping page's view model, which reports property changes and handles
 * connection-account-changed events.
 */
using System.ComponentModel;
using Common.Events;
using Data;
using Data.Events;

namespace AccountMapping.Contracts
{
    public interface IAccountMappingPageViewModel
        : IMappingPageViewModel, INotifyPropertyChanged, IHandles<ConnectionAccountChangedEvent>
    {
        bool IsEmpty { get; }

        void Refresh(bool shouldRefreshChart, bool shouldRefreshHierarchy);
    }
}
