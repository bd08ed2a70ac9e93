/*
 * Checks how trial balance dimensions store account mapping ids in a data object's configuration,
 * the display names and mapping types of the predefined dimensions, equality by unique name, and
 * when a dimension configuration shows a value column.
 */
using System.Collections.Generic;
using System.Linq;
using AccountMapping.Contracts.Models;
using Data;
using DataAdaptors.Common.Contracts.Models;
using Xunit;

namespace AccountMapping.Tests
{
    public class DimensionTests
    {
        /// <summary>
        /// Two different ids, so that a value stored for one dimension can't be mistaken for the
        /// other's.
        /// </summary>
        private static readonly AccountMappingId FirstId = AccountMappingId.Parse("5f0c8a52-3c1e-4d7b-9a60-2b1f7d4e8c11");
        private static readonly AccountMappingId SecondId = AccountMappingId.Parse("0d6e4b7a-91c2-4f38-8e5d-6a3b2c1f9e07");

        [Fact]
        public void AccountMappingIdIsSetReadAndClearedOnADataObject()
        {
            var dataObject = new GenericDataObject();
            // A second account dimension on the same data object shows that each dimension keeps
            // its own key.
            var localCode = new TrialBalanceAccountDimension("LocalCode", "Local code", false);

            TrialBalanceDimension.AccountCode.Set(dataObject, FirstId);
            localCode.Set(dataObject, SecondId);

            Assert.Equal(FirstId, TrialBalanceDimension.AccountCode.Get(dataObject));
            Assert.Equal(SecondId, localCode.Get(dataObject));
            // The id is stored as text under "Account." followed by the dimension's unique name.
            Assert.Equal(FirstId.ToString(), dataObject.Configuration["Account.AccountCode"]);

            TrialBalanceDimension.AccountCode.Clear(dataObject);

            Assert.Equal(AccountMappingId.Empty, TrialBalanceDimension.AccountCode.Get(dataObject));
            // Clearing one dimension removes only its own entry.
            Assert.Equal(SecondId, localCode.Get(dataObject));
        }

        [Fact]
        public void FixedDimensionsCarryTheirDisplayNamesAndMappings()
        {
            Assert.Equal(
                new[] { "Account Code", "Balance", "Entity", "Year", "Period", "Trading Partner" },
                TrialBalanceDimension.Fixed.Select(d => d.DisplayName));
            // Mapped holds these four mapping types, in this order.
            Assert.Equal(
                new List<MappingIdentifierType> { MappingIdentifierType.Entity, MappingIdentifierType.FinancialYear, MappingIdentifierType.FinancialPeriod, MappingIdentifierType.Currency },
                TrialBalanceDimension.Mapped.Select(d => d.MappingType).ToList());
            Assert.True(TrialBalanceDimension.AccountCode.IsRequired);
            Assert.True(TrialBalanceDimension.Balance.IsRequired);
            Assert.False(TrialBalanceDimension.Entity.IsRequired);

            var target = new AccountTarget(TrialBalanceDimension.AccountCode, FirstId);
            Assert.Same(TrialBalanceDimension.AccountCode, target.Dimension);
            Assert.Equal(FirstId, target.Id);
        }

        [Fact]
        public void DimensionsAreEqualByUniqueNameOnly()
        {
            // The display name and flag differ from Entity's, yet the unique name alone decides
            // equality and the hash code.
            TrialBalanceDimension sameName = new TrialBalanceAccountDimension("Entity", "Company", true);

            Assert.True(sameName == TrialBalanceDimension.Entity);
            Assert.Equal(TrialBalanceDimension.Entity.GetHashCode(), sameName.GetHashCode());
            Assert.True(TrialBalanceDimension.Entity != TrialBalanceDimension.Year);
            // The operators accept null on either side without throwing.
            Assert.False(TrialBalanceDimension.Entity == null);
            Assert.True((TrialBalanceDimension)null == null);
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("", false)]
        [InlineData("Amount", true)]
        public void ValueColumnIsShownOnlyWithADisplayName(string valueColumnDisplayName, bool expected)
        {
            // HasValueColumn is true only for a non-empty value column display name; null and
            // empty both give false.
            var configuration = new DimensionConfiguration(true, "account.png", "Description", false, valueColumnDisplayName: valueColumnDisplayName);

            Assert.Equal(expected, configuration.HasValueColumn);
            Assert.True(configuration.CanEditChart);
        }
    }
}
