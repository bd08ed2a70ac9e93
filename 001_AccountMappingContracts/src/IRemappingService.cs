/*
 * Defines a service that tries to remap dimensions from a source data connection.
 */
using DataAdaptors.Common.Contracts;

namespace AccountMapping.Contracts
{
    public interface IRemappingService
    {
        bool TryRemapDimensions(IGenericDataConnection sourceConnection);
    }
}
