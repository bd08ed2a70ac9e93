/*
 * Immutable label and suffix pair with value equality over both strings. Clone builds a new
 * instance from the same two values, and the hash combines both fields so that equal pairs hash
 * alike.
 */
using System;
using System.Collections.Generic;

namespace XbrlExport.Models
{
    public sealed class EntityIdentifierSuffix : IEquatable<EntityIdentifierSuffix>, ICloneable
    {
        public string Label { get; }

        public string Suffix { get; }

        public EntityIdentifierSuffix(string label, string suffix)
        {
            Label = label;
            Suffix = suffix;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntityIdentifierSuffix);
        }

        public bool Equals(EntityIdentifierSuffix other)
        {
            return other != null &&
                   Label == other.Label &&
                   Suffix == other.Suffix;
        }

        public object Clone()
        {
            return new EntityIdentifierSuffix(Label, Suffix);
        }

        public override int GetHashCode()
        {
            var hashCode = 1805629073;
            // Uses multiply-and-add combining through EqualityComparer<string>.Default, which
            // hashes a null string to 0, so a null Label or Suffix hashes without throwing.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Label);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Suffix);
            return hashCode;
        }
    }
}
