/*
 * Abstract base for dimension member references: it holds the dimension name, compares two
 * references by dimension alone, and clones by shallow member-wise copy.
 */
using System;

namespace XbrlExport.Models
{
    public abstract class BaseDomainMemberReference : ICloneable
    {
        protected BaseDomainMemberReference(string dimension)
        {
            Dimension = dimension;
        }

        public string Dimension { get; }

        public bool Equals(BaseDomainMemberReference other)
        {
            if (other == null) return false;
            return other.Dimension == Dimension;
        }

        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
