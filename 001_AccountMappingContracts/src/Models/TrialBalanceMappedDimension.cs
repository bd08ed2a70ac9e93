/*
 * A trial balance dimension that also carries the mapping identifier type which
 * TrialBalance.GetUsedMappings reports when the dimension has a column.
 */
using Data;

namespace AccountMapping.Contracts.Models
{
    public sealed class TrialBalanceMappedDimension : TrialBalanceDimension
    {
        public TrialBalanceMappedDimension(string uniqueName, string displayName, MappingIdentifierType mappingType)
            : base(uniqueName, displayName)
        {
            MappingType = mappingType;
        }

        public MappingIdentifierType MappingType { get; }
    }
}
