/*
 * Declares an internal class with no members, its regions left empty.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal class Select
    {

        #region Private Methods

        #endregion

        #region Properties

        #endregion

    }
}
