/*
 * A trial balance dimension kind with no extra data, used for result values such as Balance.
 */
namespace AccountMapping.Contracts.Models
{
    public sealed class TrialBalanceResultDimension : TrialBalanceDimension
    {
        public TrialBalanceResultDimension(string uniqueName, string displayName)
            : base(uniqueName, displayName)
        {
        }
    }
}
