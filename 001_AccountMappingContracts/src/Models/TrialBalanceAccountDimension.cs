/*
 * An account dimension that stores and reads an account mapping id in a data object's
 * configuration dictionary. It works under a key formed from "Account." and the dimension's unique
 * name. Set writes, Clear removes, and Get returns AccountMappingId.Empty when the key is absent.
 */
using System.Collections.Generic;
using Data;
using DataAdaptors.Common.Contracts.Models;

namespace AccountMapping.Contracts.Models
{
    public sealed class TrialBalanceAccountDimension : TrialBalanceDimension
    {
        private string ConfigurationKey => $"Account.{UniqueName}";

        public TrialBalanceAccountDimension(
            string uniqueName,
            string displayName,
            bool isRequired)
            : this(new DimensionUniqueName(uniqueName), displayName, isRequired)
        {
        }

        public TrialBalanceAccountDimension(DimensionUniqueName uniqueName, string displayName, bool isRequired)
            : base(uniqueName, displayName)
        {
            IsRequired = isRequired;
        }

        /// <summary>
        /// Each accessor casts Configuration to IDictionary&lt;string, string&gt;, so the
        /// configuration must implement that interface.
        /// </summary>
        public void Clear(IGenericDataObject dataObject)
        {
            ((IDictionary<string, string>)dataObject.Configuration).Remove(ConfigurationKey);
        }

        public void Set(IGenericDataObject dataObject, AccountMappingId value)
        {
            ((IDictionary<string, string>)dataObject.Configuration)[ConfigurationKey] = value.ToString();
        }

        public AccountMappingId Get(IGenericDataObject dataObject)
        {
            if (!((IDictionary<string, string>)dataObject.Configuration).TryGetValue(ConfigurationKey, out var idString))
            {
                return AccountMappingId.Empty;
            }

            // Stored values come from AccountMappingId.ToString in Set, and Get reads them back
            // with Parse.
            return AccountMappingId.Parse(idString);
        }
    }
}
