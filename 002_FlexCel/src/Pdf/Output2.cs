/*
 * Orders pair records by EventC alone. The shared instance Parents is the comparer EntityType uses
 * to binary-search a row for its second glyph.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// Compares pair records by their second glyph.
    /// </summary>
    internal class Output2 : IComparer<AdapterBase>
    {
        #region Public Methods
        public int Compare(AdapterBase x, AdapterBase y)
        {
            return x.EventC.CompareTo(y.EventC);
        }
        #endregion //Public Methods

        #region Variables
        public static readonly Output2 Parents = new Output2();
        #endregion
    }
}
