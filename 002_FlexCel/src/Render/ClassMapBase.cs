/*
 * Holds a header-or-footer position, two strings, a flag and an image format as one record; the
 * constructor only copies its arguments, and the last string argument goes to TheObjectDef.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ClassMapBase
    {
        internal THeaderAndFooterPos TheFilter;
        internal string PARTIAL;
        internal string TheObjectDef;
        internal bool IsInType;
        internal THtmlImageFormat Repeat;

        internal ClassMapBase(THeaderAndFooterPos TargetElement, String IsVirtual, bool StartTimeUtc, THtmlImageFormat AutoSelect, string CorValue)
        {
            TheFilter = TargetElement;
            PARTIAL = IsVirtual;
            IsInType = StartTimeUtc;
            Repeat = AutoSelect;
            TheObjectDef = CorValue;
        }
    }
}
