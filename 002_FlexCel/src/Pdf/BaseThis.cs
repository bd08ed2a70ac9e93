/*
 * Wraps a list of chars built from a given collection of characters.
 */
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Pdf
{
    internal class BaseThis : List<char>
    {

        internal BaseThis(ICollection<char> aCollection)
            : base(aCollection)
        {

        }

    }


}
