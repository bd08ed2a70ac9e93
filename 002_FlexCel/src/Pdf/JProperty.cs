/*
 * Maps strings to strings, comparing keys ordinally and ignoring case when the constructor flag is
 * true.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Pdf
{
	internal class JProperty : Dictionary<string, string>
    {
        internal JProperty(bool SecretColumn) : base(SecretColumn ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        internal string this[string IsFinal]
        {
            get
            {
                string Result;
                // A missing key reads as null instead of throwing.
                if (TryGetValue(IsFinal, out Result)) return Result;
                return null;
            }

            set { base[IsFinal] = value;}
        }
	}
}
