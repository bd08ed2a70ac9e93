/*
 * An immutable pairing of one trial balance account dimension with the account mapping id assigned
 * to it.
 */
using DataAdaptors.Common.Contracts.Models;

namespace AccountMapping.Contracts.Models
{
    public sealed class AccountTarget
    {
        public AccountTarget(TrialBalanceAccountDimension dimension, AccountMappingId id)
        {
            Dimension = dimension;
            Id = id;
        }

        public TrialBalanceAccountDimension Dimension { get; }

        public AccountMappingId Id { get; }
    }
}
