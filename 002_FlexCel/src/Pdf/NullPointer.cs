/*
 * Pairs a uint key, MetaName, with a ushort array; JRawValue stores the array reference as given,
 * and TextEngine returns that array when the key matches.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class NullPointer
    {
        #region Variables
        internal uint MetaName;
        internal ushort[] ChainStack;
        #endregion

        #region Internal methods


        internal void JRawValue(ushort[] Opener)
        {
            ChainStack = Opener;
        }

        #endregion

    }
}
