/*
 * Holds settings whose defaults are set in the constructor: GreaterOrEqual is Filters, HASHSET is
 * 1.0, OldGossip is true and IGNORE is OnLastCell. SelectedFont keeps the int default of 0.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    ///<exclude/>
    ///<internalClass/>
	///<Node>Miscelaneous</Node>
    internal class RoundFixture
    {
        internal Planerator GreaterOrEqual;
        internal double HASHSET;
        internal int SelectedFont;
        internal bool OldGossip;
        internal TAutofitMerged IGNORE;

        internal RoundFixture()
        {
            GreaterOrEqual = Planerator.Filters;
            HASHSET = 1.0;

            OldGossip = true;
            IGNORE = TAutofitMerged.OnLastCell;
        }
    }
}
