/*
 * A NoopPublisher variant that carries a LoggerFactory value beside one cell, and whose row and
 * column are combined with offsets when their flags are false. The constructor passes PrevSibling
 * straight through as LoggerFactory but wraps the row with OnDelete and the column with
 * GetDbCommand. ModelDirective resolves the token to a plain NoopPublisher for a base cell, and
 * CreateTypeface shifts the stored parts in place. DeleteAsync is inherited from NoopPublisher, so
 * the kind shift stays +2.
 */
#pragma warning disable 0169
namespace FlexCel.Core
{
    internal sealed class ModelObject2: NoopPublisher 
    {
        internal ModelObject2(TParsedTokenKind HandlerStart, int PrevSibling, int TextBrush, int RealInput, bool Temperature, bool Timezone, AtomController ThirdOne): base(HandlerStart, PrevSibling, OnDelete(TextBrush, Temperature, ThirdOne), GetDbCommand(RealInput, Timezone, ThirdOne), Temperature, Timezone) {}
        
        internal override int TestDivRem(int FontSize, bool OpeningBracket, bool Signum, int DateRangeType, int NotFound)
        {
            // Only unflagged parts are combined with the offsets; flagged ones keep the base
            // handling.
            if (OpeningBracket) return base.TestDivRem(FontSize, OpeningBracket, Signum, DateRangeType, NotFound);
            return Test2Keys(FontSize + DateRangeType + NotFound, AtomController.Descriptor);
        }
        
        internal override int AddTerminal(int IsOriginalFile, bool ParentHwnd, bool FilterChain, int DbMetadata, int RefreshToken)
        {
            if (ParentHwnd) return base.AddTerminal(IsOriginalFile, ParentHwnd, FilterChain, DbMetadata, RefreshToken);
            // This is the column version of the row override, summing the three values and passing
            // the total to SetBatchSize.
            return SetBatchSize(IsOriginalFile + DbMetadata + RefreshToken, AtomController.Descriptor);
        }
        
        internal override bool LayoutProperty
        {
            get
            {
                return true;
            }
        }
        
        internal override void CreateTypeface(int ValueString, int AppSettings, AtomController IgnoredIfNull)
        {
            // Each part changes only when its flag is false, and the column result is cast back to
            // short.
            if (!CodeTypeMask) Restart = OnDelete(Restart + ValueString, CodeTypeMask, IgnoredIfNull);
            if (!AllLower) TextViewList = (short)GetDbCommand(TextViewList + AppSettings, AllLower, IgnoredIfNull);
        }
        
        /// <summary>
        /// Builds a plain NoopPublisher with the same sheet index and concrete coordinates for the given base row and
        /// column (a cell of a shared formula), as Model11 does for a reference without a sheet; absolute parts are
        /// copied unchanged.
        /// </summary>
        internal override CastExpression ModelDirective(int Row, int Col, AtomController Controller)
        {
            // Unlike Model11, the kind is passed through unchanged and LoggerFactory is kept in
            // the result.
            return new NoopPublisher(BloggerTab, LoggerFactory, CodeTypeMask ? Restart : Test2Keys(Restart + Row, Controller), AllLower ? TextViewList : SetBatchSize(TextViewList + Col, Controller), CodeTypeMask, AllLower);
        }

        internal override TParsedToken TestNoLock()
        {
            // The clone passes LoggerFactory unchanged but sends the row and column through the
            // constructor's wrapping again.
            return new ModelObject2(BloggerTab, LoggerFactory, Restart, TextViewList, CodeTypeMask, AllLower, AtomController.Descriptor);
        }
    	
    }
    
}
#pragma warning restore 0169
