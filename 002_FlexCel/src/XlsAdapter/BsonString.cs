/*
 * Declares an empty List of MvxRequestedBy with only a parameterless constructor.
 */
#region Using directives

using System.Collections.Generic;

using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
    internal class BsonString : List<MvxRequestedBy>
    {
        public BsonString()
        {
        }
    }

}
