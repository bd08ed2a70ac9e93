/*
 * Base type for trial balance dimensions, with the built-in instances as static singletons.
 * Equality and hashing use only UniqueName. Instances of different subclasses, or different
 * display names, compare equal when their unique names match, which is what dictionary keys such
 * as TrialBalance.ColumnIndexByDimension rely on. AccountCode and Balance are required, and the
 * four mapped dimensions are not.
 */
using System;
using System.Collections.Generic;
using AccountMapping.Contracts.Properties;
using Data;
using DataAdaptors.Common.Contracts.Models;

namespace AccountMapping.Contracts.Models
{
    public abstract class TrialBalanceDimension : IEquatable<TrialBalanceDimension>
    {
        /// <summary>
        /// Passing true sets IsRequired through the account dimension's constructor.
        /// </summary>
        public static TrialBalanceAccountDimension AccountCode { get; } = new TrialBalanceAccountDimension(
            "AccountCode",
            Resources.TrialBalanceDimensionAccountCodeDisplayName,
            true);

        /// <summary>
        /// The result dimension has no required parameter, so IsRequired is set through the
        /// protected setter in an object initializer.
        /// </summary>
        public static TrialBalanceResultDimension Balance { get; } = new TrialBalanceResultDimension(
            "Balance",
            Resources.TrialBalanceDimensionBalanceDisplayName)
        {
            IsRequired = true
        };

        public static TrialBalanceMappedDimension Entity { get; } = new TrialBalanceMappedDimension(
            "Entity",
            Resources.TrialBalanceDimensionEntityDisplayName,
            MappingIdentifierType.Entity);

        public static TrialBalanceMappedDimension Year { get; } = new TrialBalanceMappedDimension(
            "Year",
            Resources.TrialBalanceDimensionYearDisplayName,
            MappingIdentifierType.FinancialYear);

        public static TrialBalanceMappedDimension Period { get; } = new TrialBalanceMappedDimension(
            "Period",
            Resources.TrialBalanceDimensionPeriodDisplayName,
            MappingIdentifierType.FinancialPeriod);

        public static TrialBalanceMappedDimension Currency { get; } = new TrialBalanceMappedDimension(
            "Currency",
            Resources.TrialBalanceDimensionCurrencyDisplayName,
            MappingIdentifierType.Currency);

        /// <summary>
        /// Static initializers run in textual order. These lists must stay below the singletons, or
        /// they would capture nulls.
        /// </summary>
        public static IReadOnlyList<TrialBalanceMappedDimension> Mapped { get; } = new[]
        {
            Entity,
            Year,
            Period,
            Currency
        };

        /// <summary>
        /// This list has exactly six entries, and TrialBalance.TryGetCustomDimensionCount subtracts
        /// that count when measuring custom dimensions.
        /// </summary>
        public static IReadOnlyList<TrialBalanceDimension> Fixed { get; } = new TrialBalanceDimension[]
        {
            AccountCode,
            Balance,
            Entity,
            Year,
            Period,
            Currency
        };

        protected TrialBalanceDimension(string uniqueName, string displayName)
            : this(new DimensionUniqueName(uniqueName), displayName)
        {
        }

        protected TrialBalanceDimension(DimensionUniqueName uniqueName, string displayName)
        {
            UniqueName = uniqueName;
            DisplayName = displayName;
        }

        public DimensionUniqueName UniqueName { get; }

        public string DisplayName { get; }

        /// <summary>
        /// Stays false unless a constructor or initializer sets it.
        /// </summary>
        public bool IsRequired { get; protected set; }

        public bool Equals(TrialBalanceDimension other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return UniqueName == other.UniqueName;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TrialBalanceDimension);
        }

        public override int GetHashCode()
        {
            return UniqueName.GetHashCode();
        }

        /// <summary>
        /// The operators go through object.Equals, so null operands are handled without calling
        /// Equals on null.
        /// </summary>
        public static bool operator ==(TrialBalanceDimension left, TrialBalanceDimension right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(TrialBalanceDimension left, TrialBalanceDimension right)
        {
            return !object.Equals(left, right);
        }
    }
}
