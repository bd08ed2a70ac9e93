/*
 * Checks parsing of the stored trial balance layout, which joins a worksheet name, a True/False
 * header flag and one column segment per dimension with '?'. It covers writing the layout back,
 * equality, rejected shapes, number and letter columns, column lookup and the count of segments
 * beyond the fixed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccountMapping.Contracts.Models;
using Data;
using Xunit;

namespace AccountMapping.Tests
{
    public class TrialBalanceTests
    {
        /// <summary>
        /// Column segments follow the worksheet and flag in this order, so the third segment is the
        /// account code column.
        /// </summary>
        private static readonly TrialBalanceDimension[] Dimensions =
        {
            TrialBalanceDimension.AccountCode,
            TrialBalanceDimension.Balance,
            TrialBalanceDimension.Entity,
            TrialBalanceDimension.Year,
            TrialBalanceDimension.Period,
            TrialBalanceDimension.Currency
        };

        private static TrialBalance Parse(string value)
        {
            Assert.True(TrialBalance.TryParse(value, Dimensions).Match(out var trialBalance));
            return trialBalance;
        }

        /// <summary>
        /// Turns the optional column into an int?, which is null when the segment gave no column.
        /// </summary>
        private static int? Column(TrialBalance trialBalance, TrialBalanceDimension dimension)
        {
            return trialBalance.ColumnIndexByDimension[dimension].Match(out var index) ? index : (int?)null;
        }

        [Fact]
        public void StoredValueIsReadWrittenBackAndCompared()
        {
            // The columns trace as 1, D=4, empty, C=3, 5 and empty; writing back gives numbers in
            // place of letters.
            var trialBalance = Parse("Ledger 2024?True?1?D??C?5?");

            Assert.Equal("Ledger 2024", trialBalance.Worksheet);
            Assert.True(trialBalance.DoesContainHeaderRow);
            Assert.Equal(new int?[] { 1, 4, null, 3, 5, null }, Dimensions.Select(d => Column(trialBalance, d)));
            Assert.Equal("Ledger 2024?True?1?4??3?5?", trialBalance.ToConfigurationValue());

            var reread = Parse(trialBalance.ToConfigurationValue());
            Assert.Equal(trialBalance, reread);
            Assert.Equal(trialBalance.GetHashCode(), reread.GetHashCode());
            // These two layouts differ from the first, one only by the Entity column and the other
            // only by the header flag.
            Assert.NotEqual(trialBalance, Parse("Ledger 2024?True?1?4?2?3?5?"));
            Assert.NotEqual(trialBalance, Parse("Ledger 2024?False?1?4??3?5?"));
        }

        /// <summary>
        /// Seven or nine segments, a flag other than True/False, and a worksheet name holding '?'
        /// (which adds a segment) all give None, as do null and blank text.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("  ")]
        [InlineData("Sheet1?True?1?2?3?4?5")]
        [InlineData("Sheet1?True?1?2?3?4?5?6?7")]
        [InlineData("Sheet1?Yes?1?2?3?4?5?6")]
        [InlineData("Sheet?1?True?1?2?3?4?5?6")]
        public void WrongCountOrFlagGivesNone(string value)
        {
            Assert.False(TrialBalance.TryParse(value, Dimensions).HasValue);
        }

        [Theory]
        [InlineData("7", 7)]
        [InlineData("AA", 27)]
        [InlineData("ab", 28)]
        [InlineData("0", null)]
        [InlineData("-2", null)]
        [InlineData("B2", null)]
        public void ColumnSegmentIsANumberOrLegacyLetters(string segment, int? expected)
        {
            // Letters count as spreadsheet columns, ignoring case: AA is 26+1 = 27 and ab is 26+2
            // = 28. Zero, negative and mixed text give no column, yet the layout as a whole still
            // parses.
            var trialBalance = Parse($"Sheet1?False?{segment}?1?2?3?4?5");

            Assert.Equal(expected, Column(trialBalance, TrialBalanceDimension.AccountCode));
        }

        [Fact]
        public void LayoutGivesColumnsUsedMappingsAndCustomDimensionCount()
        {
            // The account code column is 2 and balance is 9; Balance has a column but adds no
            // mapping, and Entity and Period have empty segments, so three mappings remain.
            var trialBalance = Parse("Sheet1?True?2?9??4??6");

            Assert.Equal(2, trialBalance.GetColumnIndex(TrialBalanceDimension.AccountCode));
            Assert.Equal(9, trialBalance.GetColumnIndex(TrialBalanceDimension.Balance));
            Assert.Equal(
                new[] { MappingIdentifierType.Account, MappingIdentifierType.FinancialYear, MappingIdentifierType.Currency },
                trialBalance.GetUsedMappings());
            // Ten segments are two beyond the worksheet, the flag and the six fixed columns.
            Assert.Equal(2, TrialBalance.TryGetCustomDimensionCount("Sheet1?True?2?9??4??6?7?8"));
        }

        [Fact]
        public void RequiredDimensionWithoutColumnThrows()
        {
            var trialBalance = Parse("Sheet1?True??1?2?3?4?5");

            // A required dimension with an empty segment throws InvalidOperationException; a
            // dimension absent from the layout throws KeyNotFoundException.
            Assert.Throws<InvalidOperationException>(() => trialBalance.GetColumnIndex(TrialBalanceDimension.AccountCode));
            Assert.Throws<KeyNotFoundException>(() => trialBalance.GetColumnIndex(new TrialBalanceResultDimension("Debit", "Debit")));
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData("", null)]
        [InlineData("Sheet1?True?1?2?3?4?5?6", 0)]
        [InlineData("Sheet1?True?1?2", -4)]
        public void CustomDimensionCountCountsSegmentsBeyondTheFixedOnes(string value, int? expected)
        {
            // The count is the segment count minus eight and may be negative, so four segments
            // give -4; null or empty text gives null.
            Assert.Equal(expected, TrialBalance.TryGetCustomDimensionCount(value));
        }
    }
}
