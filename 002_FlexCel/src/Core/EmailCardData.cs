/*
 * Compares keys so that strings match ordinally without regard to case, and any other values use
 * their own equality; the hash codes follow the same rule, so a dictionary or set can hold keys of
 * mixed types.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    [Alias("Object", "TFormulaValue")]
    internal class EmailCardData : IEqualityComparer<object>
    {
        #region IEqualityComparer<object> Members

        public bool Equals(object Expando, object IsPublic)
        {
            string Text = Expando as string;
            if (Text != null)
            {
                // A string never equals a value that is not a string.
                string String2 = IsPublic as string;
                if (String2 == null) 
                    return false;
                
                return String.Equals(Text, String2, StringComparison.OrdinalIgnoreCase);
            }
            // A first argument that is not a string (null included) goes through object.Equals.
            return object.Equals(Expando, IsPublic);
        }

        public int GetHashCode(object BackContent)
        {
            string Text = BackContent as string;
            if (Text != null)
                return StringComparer.OrdinalIgnoreCase.GetHashCode(Text);
            // A null key reaches this call and throws.
            return BackContent.GetHashCode();
        }

        #endregion

    }
}
