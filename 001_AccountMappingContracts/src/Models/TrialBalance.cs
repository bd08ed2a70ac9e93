/*
 * Converts a trial balance layout to and from a single configuration string, and compares layouts
 * for equality. A layout is a worksheet name, a header-row flag and an optional column index for
 * each dimension. TryParse splits the string on the separator, reads the first two segments as the
 * worksheet and the flag, then pairs each remaining segment by position with the supplied
 * dimension list. ToConfigurationValue writes the same shape back. Column segments that are not
 * positive integers go through a legacy decoder before being treated as absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Common.Extensions;
using Data;
using FlexCel.Core;
using SuccincT.Options;

namespace AccountMapping.Contracts.Models
{
    public sealed class TrialBalance : IEquatable<TrialBalance>
    {
        /// <summary>
        /// The two leading segments, worksheet and header flag, come before the dimension segments.
        /// </summary>
        private const int NonDimensionPartCount = 2;
        private const char Separator = '?';

        public static int? TryGetCustomDimensionCount(string configurationValue)
        {
            if (string.IsNullOrWhiteSpace(configurationValue))
            {
                return null;
            }

            // Counts the segments beyond the two leading ones and the six fixed dimensions. For
            // example, "Sheet1?True?1?2?3?4?5?6?7" has 9 segments, giving 9 - 6 - 2 = 1. A string
            // with fewer segments gives a negative count.
            return configurationValue.Split(Separator).Length - TrialBalanceDimension.Fixed.Count - NonDimensionPartCount;
        }

        public static Option<TrialBalance> TryParse(
            string configurationValue,
            IReadOnlyList<TrialBalanceDimension> dimensions)
        {
            if (string.IsNullOrWhiteSpace(configurationValue))
            {
                return Option<TrialBalance>.None();
            }

            var segments = configurationValue.Split(Separator);
            // Indices are parsed before the length check. On a count mismatch they are discarded
            // and None is returned.
            var columnIndices = ToColumnIndices(segments.Skip(NonDimensionPartCount));
            // The segment count must match the dimension list exactly, and the second segment must
            // parse as a bool. Otherwise the result is None.
            if (segments.Length != NonDimensionPartCount + dimensions.Count
                || !bool.TryParse(segments[1], out var doesContainHeaderRow))
            {
                return Option<TrialBalance>.None();
            }

            // Segments map to dimensions by list position. The caller's dimension order must
            // therefore match the order in which ToConfigurationValue wrote the values.
            return new TrialBalance(
                segments[0],
                doesContainHeaderRow,
                Enumerable.Range(0, dimensions.Count).ToDictionary(i => dimensions[i], i => columnIndices[i]));
        }

        public TrialBalance(
            string worksheet,
            bool doesContainHeaderRow,
            IReadOnlyDictionary<TrialBalanceDimension, Option<int>> columnIndexByDimension)
        {
            Worksheet = worksheet;
            DoesContainHeaderRow = doesContainHeaderRow;
            ColumnIndexByDimension = columnIndexByDimension;
        }

        public string Worksheet { get; }

        public bool DoesContainHeaderRow { get; }

        public IReadOnlyDictionary<TrialBalanceDimension, Option<int>> ColumnIndexByDimension { get; }

        /// <summary>
        /// Throws KeyNotFoundException if the dimension is not a key, or InvalidOperationException
        /// if it is present but has no column.
        /// </summary>
        public int GetColumnIndex(TrialBalanceResultDimension dimension) => ColumnIndexByDimension[dimension]
            .OrValue(() => throw new InvalidOperationException("Required dimension has no column index!"));

        public int GetColumnIndex(TrialBalanceAccountDimension dimension) => ColumnIndexByDimension[dimension]
            .OrValue(() => throw new InvalidOperationException("Required dimension has no column index!"));

        /// <summary>
        /// Account always comes first. Each mapped dimension that has a column then adds its
        /// mapping type, in dictionary enumeration order.
        /// </summary>
        public IReadOnlyList<MappingIdentifierType> GetUsedMappings()
        {
            var mappingTypes = new List<MappingIdentifierType> { MappingIdentifierType.Account };

            foreach (var (dimension, maybeIndex) in ColumnIndexByDimension)
            {
                if (dimension is TrialBalanceMappedDimension mappedDimension && maybeIndex.HasValue)
                {
                    mappingTypes.Add(mappedDimension.MappingType);
                }
            }

            return mappingTypes;
        }

        public string ToConfigurationValue()
        {
            var sb = new StringBuilder($"{Worksheet}{Separator}{DoesContainHeaderRow}");

            // A missing index still gets its separator with nothing after it, which keeps
            // positions aligned. For example, Worksheet "S", flag true and indices 1, none, 3 give
            // "S?True?1??3".
            foreach (var maybeColumnIndex in ColumnIndexByDimension.Values)
            {
                sb.Append(Separator);
                if (maybeColumnIndex.Match(out var index))
                {
                    sb.Append(index.ToString("D", CultureInfo.InvariantCulture));
                }
            }

            return sb.ToString();
        }

        public bool Equals(TrialBalance other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Entries are compared pairwise in enumeration order, each key-value pair with
            // object.Equals. The same entries in a different order compare unequal.
            return Worksheet == other.Worksheet
                && DoesContainHeaderRow == other.DoesContainHeaderRow
                && ColumnIndexByDimension.Count == other.ColumnIndexByDimension.Count
                && ColumnIndexByDimension.Zip(other.ColumnIndexByDimension, (x, y) => Tuple.Create(x, y)).All(pair => object.Equals(pair.Item1, pair.Item2));
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TrialBalance);
        }

        public override int GetHashCode()
        {
            var hashCode = Worksheet?.GetHashCode() ?? 0;
            hashCode = unchecked((hashCode * 397) ^ DoesContainHeaderRow.GetHashCode());
            // Only values feed the hash, with None counted as 0. Equal layouts have equal values,
            // so the hash stays consistent with Equals.
            return ColumnIndexByDimension.Values.Aggregate(
                hashCode,
                (current, value) => unchecked((current * 397) ^ value.OrValue(0).GetHashCode()));
        }

        private static IReadOnlyList<Option<int>> ToColumnIndices(IEnumerable<string> values)
        {
            return values.Select(v =>
            {
                // Only a strictly positive integer is taken directly. NumberStyles.Any also lets
                // signs, separators and similar formatting through int.TryParse.
                if (!int.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) || result <= 0)
                {
                    // Older configurations incorrectly used `SetCol` from FlexCel with one-based indices, so attempt to decode them
                    if (!TryLegacyDecodeColumn(v, out result))
                    {
                        return Option<int>.None();
                    }
                }

                return result;
            }).ToList();
        }

        private static bool TryLegacyDecodeColumn(string value, out int result)
        {
            // A result of -1 from FlexCel's DecodeColumn is treated as failure, and any other
            // result is used as the index.
            result = TCellAddress.DecodeColumn(value);
            return result != -1;
        }
    }
}
