/*
 * A List of UInt16 whose only constructor copies the given collection.
 */
using System;

using System.Collections.Generic;



using FlexCel.Pdf;



namespace FlexCel.Pdf

{



    internal class Select : List<UInt16>

    {



        internal Select(ICollection<UInt16> Params)

            : base(Params)

        {

        }

    }

}
