/*
 * Abstract base whose subclasses build a CSharpParser from a Content and an ExcelFile.
 */
#region Using directives


using FlexCel.XlsAdapter;
using FlexCel.Core;
#endregion 

namespace FlexCel.XlsAdapter
{
    internal abstract class WriteConcern
    {
        internal abstract CSharpParser WithCookies(Content EventSourcing, ExcelFile CacheKey);
    }
}
