/*
 * Stores three flags set by the constructor plus a jagged point array that starts null.
 */
using FlexCel.Core;


#pragma warning disable 1591

namespace FlexCel.Render
{
    internal struct Conditional
    {
        internal bool StepIn;
        internal bool Indented;
        internal bool ThrowOnStop;
        internal TPointF[][] FindReferences;

        internal Conditional(bool HasFixedSize, bool RegisterValue, bool JsonEncode)
        {
            StepIn = HasFixedSize;
            Indented = RegisterValue;
            ThrowOnStop = JsonEncode;
            FindReferences = null;
        }

        /// <summary>
        /// True when some inner array holds a point; a null outer array, or inner arrays that are
        /// all null or empty, give false.
        /// </summary>
        internal bool SetItem()
        {
            if (FindReferences == null) return false;
            for (int i = 0; i < FindReferences.Length; i++)
            {
                if (FindReferences[i] != null && FindReferences[i].Length != 0) return true;
            }
            return false;
        }

    }
}
