/*
 * Evaluates a parsed token list through the AddSeats object that the list's FindConditions
 * returns. The Win32Error constructor builds its own token list once through AssertDecision, and
 * RightBalance later asks that stored list's AddSeats for a value. Both steps move a list with
 * FillProperties or NoPrefix before reading it. Both then pass the value AssignTest gave back to
 * FillProperties in a finally block, so the list returns to where it started even when a call
 * throws. MvcApplication holds the values of a TDrawingTextProperties as settable fields and turns
 * them into one with SetUnchecked.
 */
namespace FlexCel.Core
{
    internal class Win32Error
    {
        /// <summary>
        /// Built once in the constructor. Every RightBalance call moves this list and then restores
        /// it, so calls that run at the same time on one instance would disturb each other.
        /// </summary>
        readonly TParsedTokenList TaskDefName;
        public Win32Error(TParsedTokenList FileType, int v, TypePattern ErrMsg)
        {
            this.TaskDefName = AssertDecision(FileType, ErrMsg, v);
        }

        /// <summary>
        /// Returns a list that wraps CustomLanguage.AppendLabel's result in three cases: the input
        /// is null, it is flagged RequiresAmount, or its FindConditions item at searchRequest is
        /// not an AddSeats. Otherwise it wraps what CompileScript returns for the list and o.
        /// </summary>
        private TParsedTokenList AssertDecision(TParsedTokenList allTaskScoreCache, TypePattern o, int searchRequest)
        {
            if (allTaskScoreCache == null || allTaskScoreCache.RequiresAmount)
                return new TParsedTokenList(CustomLanguage.AppendLabel<TParsedToken>());

            // This is saved so that the finally block can restore the caller's list, even if
            // CompileScript throws.
            int addStock = allTaskScoreCache.AssignTest();
            try
            {
                allTaskScoreCache.FillProperties(searchRequest);

                AddSeats prop = allTaskScoreCache.FindConditions() as AddSeats;
                if (prop == null) return new TParsedTokenList(CustomLanguage.AppendLabel<TParsedToken>());

                return new TParsedTokenList(prop.CompileScript(allTaskScoreCache, o));
            }
            finally
            {
                allTaskScoreCache.FillProperties(addStock);
            }
        }

        public object RightBalance(TFormulaCellContext snail, TRangeAggregator entry54, TEvalState session, TEvaluationId next)
        {
            int taskScoreCache = TaskDefName.AssignTest();
            try
            {
                // A list with zero Weight gives #N/A before NoPrefix is called. The finally block
                // still restores the saved state.
                if (TaskDefName.Weight == 0)
                    return TFlxFormulaErrorValue.ErrNA;

                TaskDefName.NoPrefix();
                AddSeats prop = TaskDefName.FindConditions() as AddSeats;
                if (prop == null) return TFlxFormulaErrorValue.ErrNA;

                return prop.ResolveGetter(TaskDefName, snail, entry54, session, next);
            }
            finally
            {
                TaskDefName.FillProperties(taskScoreCache);
            }
        }
    }

    /// <summary>
    /// Holds the thirteen values that the TDrawingTextProperties constructor takes. Set them, then
    /// call SetUnchecked to build the value.
    /// </summary>
    internal struct MvcApplication
    {
        public TFillStyle Fill;
        public TLineStyle Line;
        public TEffectProperties Effects;
        public TDrawingColor? Highlight;
        public TDrawingUnderline Underline;
        public TThemeTextFont? Latin;
        public TThemeTextFont? EastAsian;
        public TThemeTextFont? ComplexScript;
        public TThemeTextFont? Symbol;
        public TDrawingHyperlink HyperlinkClick;
        public TDrawingHyperlink HyperlinkMouseOver;
        public bool RightToLeft;
        public TDrawingTextAttributes Attributes;

        public TDrawingTextProperties SetUnchecked()
        {
            return new TDrawingTextProperties(Fill, Line, Effects, Highlight, Underline, Latin, EastAsian, ComplexScript, Symbol, HyperlinkClick, HyperlinkMouseOver, RightToLeft, Attributes);
        }

        /// <summary>
        /// Starts from TDrawingTextProperties.Empty, so a caller can change just the fields it
        /// needs and keep Empty's values for the rest.
        /// </summary>
        public static MvcApplication Emptyweight
        {
            get
            {
                TDrawingTextProperties shpProps = TDrawingTextProperties.Empty;

                return new MvcApplication()
                {
                    Fill = shpProps.Fill,
                    Line = shpProps.Line,
                    Effects = shpProps.Effects,
                    Highlight = shpProps.Highlight,
                    Underline = shpProps.Underline,
                    Latin = shpProps.Latin,
                    EastAsian = shpProps.EastAsian,
                    ComplexScript = shpProps.ComplexScript,
                    Symbol = shpProps.Symbol,
                    HyperlinkClick = shpProps.HyperlinkClick,
                    HyperlinkMouseOver = shpProps.HyperlinkMouseOver,
                    RightToLeft = shpProps.RightToLeft,
                    Attributes = shpProps.Attributes
                };
            }
        }
    }
}
