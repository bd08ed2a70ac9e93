/*
 * Bundles an ExcelFile, a string, an int, cell ranges, an ActionBehavior and a flag, all set by
 * the constructor. AddOrderBy pairs a caller's writer with the stored string.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ModuleMetadata
    {
        internal ExcelFile LazyColumns;
        internal int TheMimetypes;
        internal TXlsCellRange[] UseSsl;
        internal ActionBehavior Domain;
        internal bool IteratorScopes;
        internal string NoMatches;

        internal ModuleMetadata(ExcelFile Controls, string Humidity, int RankCodeKey, TXlsCellRange[] CastTypeToken, ActionBehavior BottomFrames, bool DefaultSize)
        {
            LazyColumns = Controls;
            NoMatches = Humidity;
            TheMimetypes = RankCodeKey;
            UseSsl = CastTypeToken;
            Domain = BottomFrames;
            IteratorScopes = DefaultSize;
        }

        /// <summary>
        /// Each call returns a new SpecificDomain; the writer is not disposed here, and calling
        /// Replace7 on the result disposes it.
        /// </summary>
        internal SpecificDomain AddOrderBy(System.IO.TextWriter ProjectContent)
        {
            return new SpecificDomain(ProjectContent, NoMatches);
        }
    }
}
