/*
 * A value type that describes one adjustment: a CsvLayout kind plus two signed offsets.
 * ResolveCurrent maps the kind to a fixed number. HasBookmark reads an entry from the RestClient,
 * subtracts the combined offsets of this value and a paired value from that entry's first two
 * fields, and stores the result at slot zero.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    using FlexCel.Core;
    #endregion
    #region Struct CFlagSym
    internal struct CFlagSym
    {
        public static CFlagSym Option;
        public CsvLayout EventTypes;
        public Int16 Reply;
        public Int16 TypeParameters;
        public UInt16 StartUpTrace;

        /// <summary>
        /// Only the four kinds listed have a number; any other kind raises an internal error.
        /// </summary>
        internal int ResolveCurrent()
        {
            switch (EventTypes)
            {
                case CsvLayout.ScopeOption: return 0;
                case CsvLayout.SparseFile: return 6;
                case CsvLayout.BeginColumn: return 8;
                case CsvLayout.NextLocalIndex: return 10;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return -1;
            }
        }

        internal void HasBookmark(CFlagSym ProxyFormat, RestClient IsArbiterOnly, double FullNames, double MessageBuilder, int IsCovariant)
        {
            // A zero kind on either side means no adjustment, and nothing is read or written.
            if (EventTypes == 0 || ProxyFormat.EventTypes == 0) return;
            ParameterType sOrg = IsArbiterOnly.CreateIsTrue(IsCovariant);

            ParameterType dx = IsArbiterOnly.CreateIsTrue(0);
            // Example: sOrg.HeaderName 10, FullNames 3, Reply 1 and ProxyFormat.Reply 2 give 10 -
            // (3 - 1 + 2) = 6.
            dx.HeaderName = sOrg.HeaderName - (FullNames - Reply + ProxyFormat.Reply);
            dx.FHasSetJmp = sOrg.FHasSetJmp - (MessageBuilder - TypeParameters + ProxyFormat.TypeParameters);

            IsArbiterOnly.AddLayoutInfo(0, dx);
        }
    }
    #endregion
}
