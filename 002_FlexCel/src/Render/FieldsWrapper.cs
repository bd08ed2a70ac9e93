/*
 * Pairs a name with a start and end index held together in a TSeriesPoint. SomethingB is a plain
 * growable list of these pairs, and the constructor leaves SourceBinding unset.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class FieldsWrapper
    {
        internal string VerFEBuild;
        internal TSeriesPoint MoveChain;
        internal TUISize SourceBinding;

        #region Ctor
        internal FieldsWrapper(string name, int rangeStart, int rangeEnd)
        {
            VerFEBuild = name;
            MoveChain = new TSeriesPoint(rangeStart, rangeEnd);
        }

        #endregion
    }

    internal class SomethingB : List<FieldsWrapper>
    { }
}
