/*
 * A string dictionary whose keys match either ignoring case or exactly, as chosen when it is
 * built.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
    internal class FrameCookie: Dictionary<string, string> 
	{
        internal FrameCookie(bool ToplevelTypes)
            : base(ToplevelTypes ? StringComparer.OrdinalIgnoreCase : (IEqualityComparer<string>)StringComparer.Ordinal)
        {}

        /// <summary>
        /// Uses "new", so a missing key returns null here, while access through a Dictionary
        /// reference still throws.
        /// </summary>
        internal new string this[string StringProperty]
        {
            get
            {
                string Result;
                if (TryGetValue(StringProperty, out Result)) return Result;
                return null;
            }
            set
            {
                // Setting a key that exists replaces its value.
                base[StringProperty] = value;
            }
        }
	}

}
