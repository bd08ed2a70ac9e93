/*
 * Orders rich-text runs by FirstChar, ascending, wherever an IComparer of TRTFRun is needed, such
 * as sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class PersistedState : IComparer<TRTFRun>
    {
        public int Compare(TRTFRun x, TRTFRun y)
        {
            return (x.FirstChar.CompareTo(y.FirstChar));
        }
    }
}
