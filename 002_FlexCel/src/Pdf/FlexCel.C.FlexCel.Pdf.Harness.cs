/*
 * Maps Int32 keys to Int32 values, and can invert that map into an array.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class Harness : Dictionary<Int32, Int32>
    {
	

        /// <summary>
        /// Each value must be a distinct index below Count; for example, {7→0, 3→1} yields [7, 3].
        /// </summary>
        internal Int32[] OneToMany()
        {
            Int32[] retval = new Int32[Count];
            foreach (int v in Keys)
            {
                retval[this[v]] = v;
            }
            return retval;
        }
    }
}
