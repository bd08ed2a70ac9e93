/*
 * Three string-keyed dictionary types that differ only in their value type. Each uses
 * StringComparer.OrdinalIgnoreCase, so "Total" and "TOTAL" refer to the same entry, and calling
 * Add with both throws.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region States

    [Serializable]
    internal sealed class States : Dictionary<string, object>
    {
        public States() : base(StringComparer.OrdinalIgnoreCase) { }
    }
    #endregion States
    #region UserFunctions

    [Serializable]
    internal sealed class MyBehavior : Dictionary<string, TFlexCelUserFunction>
    {
        public MyBehavior() : base(StringComparer.OrdinalIgnoreCase) { }
    }
    #endregion UserFunctions
    #region CryptoKey

    [Serializable]
    internal sealed class CryptoKeyRow : Dictionary<string, string>
    {
        public CryptoKeyRow() : base(StringComparer.OrdinalIgnoreCase) { }
    }
    #endregion CryptoKey
}
