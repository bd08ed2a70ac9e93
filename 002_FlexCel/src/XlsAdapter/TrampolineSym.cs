/*
 * A GoogleGraph made with null and 0 as its base arguments, whose MapDefinitions getter returns -1
 * whatever state the base holds.
 */
using System.Collections.Generic;
using FlexCel.Core;
using Color = System.Drawing.Color;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal class TrampolineSym : GoogleGraph
    {
        #region ConditionalEvaluator

        internal TrampolineSym()
            : base(null, 0)
        {
        }
        #endregion

        #region ObjectReference
        internal override int MapDefinitions
        {
            get { return -1; }
        }
        #endregion
    }
}
