/*
 * Plain string-to-string dictionary that adds only an explicit parameterless constructor.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    using FlexCel.Core;

    internal class DatabaseOpener : Dictionary<string, string>
    {
        #region Constructor

        public DatabaseOpener()
            :base()
        {
        }
        #endregion 


    }
}
