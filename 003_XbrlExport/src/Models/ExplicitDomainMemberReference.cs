/*
 * Explicit dimension member reference: a dimension plus a member QName. It can also carry a typed
 * element name, which makes the writer emit it as a typed member whose text is the member's local
 * part. Equality and hashing both use dimension and member.
 */
using System;
using System.Linq;

namespace XbrlExport.Models
{
    public sealed class ExplicitDomainMemberReference : BaseDomainMemberReference, IEquatable<ExplicitDomainMemberReference>
    {
        public string Member { get; set; }
        public string TypedAsExplicitDimensionMemberName { get; }

        public ExplicitDomainMemberReference(string dimension, string member, string typedAsExplicitDimensionMemberName) : base(dimension)
        {
            Member = member;
            TypedAsExplicitDimensionMemberName = typedAsExplicitDimensionMemberName;
        }

        /// <summary>
        /// With no typed element name, Member is returned as is. Otherwise the prefix is dropped,
        /// so "abc:X1" gives "X1" and "X1" gives "X1". With two or more colons, Single throws
        /// InvalidOperationException.
        /// </summary>
        public string GetValue()
        {
            if (string.IsNullOrWhiteSpace(TypedAsExplicitDimensionMemberName))
            {
                return Member;
            }

            var nameParts = Member.Split(':');
            if (nameParts.Length != 2)
            {
                return nameParts.Single();
            }
            return nameParts[1];
        }

        public override bool Equals(object other)
        {
            return Equals(other as ExplicitDomainMemberReference);
        }

        int? _hashCode;

        /// <summary>
        /// The hash is computed on the first call and then reused, so Dimension and Member must be
        /// non-null by then.
        /// </summary>
        public override int GetHashCode()
        {
            if (!_hashCode.HasValue)
            {
                _hashCode = Dimension.GetHashCode() ^ Member.GetHashCode();
            }
            return _hashCode.Value;
        }

        public bool Equals(ExplicitDomainMemberReference other)
        {
            // base.Equals returns false for null, so the null-conditional access only guards the
            // member comparison.
            return base.Equals(other) && other?.Member == Member;
        }

        public override string ToString()
        {
            return Dimension + Member;
        }
    }
}
