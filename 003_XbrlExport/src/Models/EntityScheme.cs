/*
 * Describes an entity identifier scheme: a display description, the URI written as the
 * identifier's scheme attribute, a pattern and an error message. Equality and hashing look only at
 * SchemeDescription, so two schemes with different URIs or patterns but the same description count
 * as equal. Clone copies all four values into a new instance.
 */
using System;

namespace XbrlExport.Models
{
    public class EntityScheme : IEquatable<EntityScheme>, ICloneable
    {
        public EntityScheme(string schemeDescription, string schemeUri, string pattern, string errorMessage)
        {
            SchemeDescription = schemeDescription;
            SchemeUri = schemeUri;
            Pattern = pattern;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Keep SchemeDescription unchanged while an instance is a dictionary key or set member,
        /// because GetHashCode is derived from it; a null description hashes to 0.
        /// </summary>
        public string SchemeDescription { get; set; }
        public string SchemeUri { get; set; }
        public string Pattern { get; set; }
        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            return SchemeDescription;
        }

        public bool Equals(EntityScheme other)
        {
            return other != null && SchemeDescription == other.SchemeDescription;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntityScheme);
        }

        public override int GetHashCode()
        {
            return SchemeDescription == null ? 0 : SchemeDescription.GetHashCode();
        }

        public object Clone()
        {
            return new EntityScheme(SchemeDescription, SchemeUri, Pattern, ErrorMessage);
        }
    }
}
