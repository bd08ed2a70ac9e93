/*
 * RoundFunction pairs a string with an integer, and LayerActions is a list of these pairs with no
 * members of its own.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Render
{
    internal class RoundFunction
    {
        #region Public Members

        internal String SizeOf;
        internal int Nanoseconds;

        #endregion

        #region Constructors

        internal RoundFunction(string OpenId, int Indexes)
        {
            SizeOf = OpenId;
            Nanoseconds = Indexes;
        }

        #endregion
    }

    internal class LayerActions : List<RoundFunction>
    {
    }

}
