// Stands in for Data.DimensionUniqueName of the maker's outside contracts, which can't be had.
using System;

namespace Data
{
    /// <summary>
    /// The unique name of a dimension; two names are equal when their text is equal.
    /// </summary>
    public sealed class DimensionUniqueName : IEquatable<DimensionUniqueName>
    {
        public DimensionUniqueName(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool Equals(DimensionUniqueName other)
        {
            return !(other is null) && string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DimensionUniqueName);
        }

        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return Value;
        }

        public static bool operator ==(DimensionUniqueName left, DimensionUniqueName right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(DimensionUniqueName left, DimensionUniqueName right)
        {
            return !object.Equals(left, right);
        }
    }
}
