/*
 * A List of UInt16 built from a copied collection, so dictionary keys can be sorted without
 * touching the dictionary.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;

    using FlexCel.Core;

    #endregion

    #region Class AzureADClient

    internal class AzureADClient : System.Collections.Generic.List<UInt16>
    {
        internal AzureADClient(ICollection<UInt16> StartDate) : base(StartDate) { }
    }
    #endregion
}
