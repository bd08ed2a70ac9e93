/*
 * Defines report tag nodes. Each one turns its tag's parameters into settings when the node is
 * built, then acts on a shared IndexedNode context whenever MarkAsChanged runs for a cell. A
 * parameter is either parsed into a constant up front or kept as a TOneCellValue expression.
 * ToProper evaluates that expression per cell into a fresh IndexedNode, and HTTOPRIGHT holds the
 * result. Each override sets a context member (ThePolicy, TCount, EmailLabel, IsArgb, FirstLeft or
 * AllUpper) and then calls base.MarkAsChanged. SparkleInvite holds the shared parsing of the show,
 * hide, autofit and fixed-size modes that LazyLogger applies to rows and SearchBox to columns.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Report
{
	/// <summary>
	/// Node for a TValueType.FormatCell tag. It keeps the TypeArguments given at construction and
	/// passes them to the context's policy each time it runs.
	/// </summary>
	internal class DockedPane: NodeList
	{
        /// <summary>
        /// Handed to Context.ThePolicy.HandleKeyPress on every MarkAsChanged call; it is set only
        /// in the constructor.
        /// </summary>
        internal TypeArguments ResetContent;

        internal DockedPane(string TagText, TOneCellValue Value, TypeArguments Format)
            :base(TagText, TValueType.FormatCell, -1)
		{
            this.ResetContent = Format;
			
		}

        /// <summary>
        /// Factory that forwards its arguments to the constructor.
        /// </summary>
        internal static DockedPane DoEdge2(string TagText, TOneCellValue Value, TypeArguments Format)
        {
            return new DockedPane(TagText, Value, Format);
        }

        protected override void MarkAsChanged(
            int Row, 
            int Col, 
            int RowOffset, 
            int ColOffset, 
            IndexedNode Context)
		{
            // When the context has no policy the format is skipped, but base.MarkAsChanged still
            // runs.
            if (Context.ThePolicy != null)
                Context.ThePolicy.HandleKeyPress(this.ResetContent);
		    base.MarkAsChanged(Row,  Col,  RowOffset,  ColOffset, Context);
		}
        



	}
	/// <summary>
	/// Node for a TValueType.ImgSize tag. Its TAutofitInfo is either built from constant parameters
	/// or, when the first parameter is an expression, rebuilt per cell from that expression's
	/// value.
	/// </summary>
	internal class BooleanExpr: NodeList
	{
		/// <summary>
		/// Build-time size settings. When FirstValueExpr is set, the first value is replaced on
		/// each call and only Symmetry and IsInCallback are reused from here.
		/// </summary>
		internal TAutofitInfo HashCodeMethod;
		/// <summary>
		/// Expression for the first parameter, set only when that parameter is not an integer;
		/// otherwise null.
		/// </summary>
		private readonly TOneCellValue FirstValueExpr;

        private BooleanExpr(string TagText, TOneCellValue Value, double FirstValue, double SecondValue, bool UseDefault, TOneCellValue FirstExpr)
            :base(TagText, TValueType.ImgSize, -1)
		{
            this.HashCodeMethod = new TAutofitInfo(FirstValue, SecondValue, UseDefault);
			this.FirstValueExpr = FirstExpr;
		}

        /// <summary>
        /// Parses Params into a BooleanExpr. Empty or blank params give UseDefault true with both
        /// values 0. Otherwise the params are split into two parts: an integer first part, such as
        /// 120, becomes FirstValue directly, while any other text is compiled into FirstExpr and
        /// FirstValue stays 0.
        /// </summary>
        internal static BooleanExpr UnloadModule(ExcelFile Xls, RegExNode Expression, CorpubPublish Config, FlexCelReport ParentReport, TOneCellValue Value, TRichString TagText, TRichString Params)
        {
            
            bool UseDefault = false;
            TOneCellValue FirstExpr = null;
            double FirstValue = 0;
            double SecondValue = 0;

            if (Params == null || Params.ToString().Trim().Length==0)
            {
                UseDefault = true;
            }
            else
            {
                // SetDayExcluded fills these two slots; both are read with ToString below, so a
                // null part would throw NullReferenceException.
                TRichString[] Parts = new TRichString[2];
                MvxAppStart.SetDayExcluded(TagText, Params, Parts);

                Int32 IntValue;
                if (TypeIcon.TestEditHue(Parts[0].ToString(), out IntValue))
                {
                    FirstValue = IntValue;
                }
                else
                {
                    // Position starts at -1, is passed by reference to UpdateOne, and its
                    // resulting value is handed on to GetStartOffset.
                    int Position = -1;
                    FirstExpr = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, Parts[0], ref Position), Xls, Expression, Position, Config, ParentReport);
                }
                
                // The second part is parsed with the invariant culture, so the decimal separator
                // does not depend on the machine's locale. A missing or non-numeric part throws.
                SecondValue = Convert.ToDouble(Parts[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
                
            }
            
            // TagText is flattened to a plain string for the base NodeList.
            return new BooleanExpr(TagText.ToString(), Value, FirstValue, SecondValue, UseDefault, FirstExpr);
        }

        protected override void MarkAsChanged(
            int Row,
            int Col,
            int RowOffset,
            int ColOffset,
            IndexedNode Context)
        {
            // With an expression, each call evaluates it for the current cell and stores a new
            // TAutofitInfo, so the shared HashCodeMethod is never altered between cells.
            if (this.FirstValueExpr != null)
            {
                IndexedNode Result = new IndexedNode();
                this.FirstValueExpr.ToProper(Row, Col, RowOffset, ColOffset, Result);
                // The evaluated result is converted with the current culture, unlike the invariant
                // parse of the second part at build time.
                Context.TCount = new TAutofitInfo(Convert.ToInt32(Result.HTTOPRIGHT, System.Globalization.CultureInfo.CurrentCulture), this.HashCodeMethod.Symmetry, this.HashCodeMethod.IsInCallback);
            }
            else
                Context.TCount = this.HashCodeMethod;
            base.MarkAsChanged(Row, Col, RowOffset, ColOffset, Context);
        }
    }
    /// <summary>
    /// Node for a TValueType.ImgPos tag. It takes a row alignment, a column alignment and two
    /// optional offset expressions, and bundles them into one TryCatch that is placed on the
    /// context on each call.
    /// </summary>
    internal class NancyOwinHost: NodeList
    {
		/// <summary>
		/// Built once in the constructor and assigned by reference to Context.EmailLabel on every
		/// call.
		/// </summary>
		internal TryCatch UsingScopes;

		private NancyOwinHost (string TagText, TOneCellValue Value, UserBlendOp RowAlign, Purchase ColAlign, TOneCellValue RowOffset, TOneCellValue ColOffset)
            :base(TagText, TValueType.ImgPos, -1)
		{			
			UsingScopes = new TryCatch(RowAlign, ColAlign, RowOffset, ColOffset);
        }

        /// <summary>
        /// Splits Params into up to four parts. Any slot that is still null after WriteModifiers
        /// keeps its default: HorzPadding, HttpImageShown, or no offset expression.
        /// </summary>
        internal static NancyOwinHost AddQueryInputs(ExcelFile Xls, RegExNode Expression, CorpubPublish Config, FlexCelReport ParentReport, TOneCellValue Value, TRichString TagText, TRichString Params)
        {
            UserBlendOp RowAlign = UserBlendOp.HorzPadding;
            Purchase ColAlign = Purchase.HttpImageShown;
            TOneCellValue RowOffset = null;
            TOneCellValue ColOffset = null;
            TRichString[] Parts = new TRichString[4];

            MvxAppStart.WriteModifiers(TagText, Params, Parts, true);

            
            if (Parts[0] != null)
                RowAlign = GetRowAlign(Parts[0].ToString());
            if (Parts[1] != null)
                ColAlign = GetColAlign(Parts[1].ToString());

			// Each offset gets its own Position starting at -1, so parsing one offset does not
			// reuse the other's position.
			int RowPosition = -1;
			int ColPosition = -1;

            if (Parts[2] != null)
                RowOffset = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, Parts[2], ref RowPosition), Xls, Expression, RowPosition, Config, ParentReport);
            if (Parts[3] != null)
                ColOffset = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, Parts[3], ref ColPosition), Xls, Expression, ColPosition, Config, ParentReport);
            return new NancyOwinHost(TagText.ToString(), Value, RowAlign, ColAlign, RowOffset, ColOffset);
        }

        /// <summary>
        /// Maps a row alignment word to UserBlendOp, and blank or null gives HorzPadding. Words
        /// match ignoring case but are not trimmed, so only the blank check ignores surrounding
        /// spaces.
        /// </summary>
        private static UserBlendOp GetRowAlign(string Align)
        {
            if (Align == null || Align.Trim().Length == 0) return UserBlendOp.HorzPadding;

            if (string.Equals(Align, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return UserBlendOp.ColonRole;
            if (string.Equals(Align, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return UserBlendOp.LogsDefault;
            if (string.Equals(Align, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return UserBlendOp.AtomServiceDoc;

            // Any other word reports ErrInvalidImgPosParameter, listing the three accepted words.
            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Align, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);

            return UserBlendOp.HorzPadding;
        }

        /// <summary>
        /// Column counterpart of GetRowAlign: Left, Center and Right map to NlogAssembly, PRIVATE
        /// and MaxChunksCount, and blank gives HttpImageShown.
        /// </summary>
        private static Purchase GetColAlign(string Align)
        {
            if (Align == null || Align.Trim().Length == 0) return Purchase.HttpImageShown;

            if (string.Equals(Align, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return Purchase.NlogAssembly;
            if (string.Equals(Align, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return Purchase.PRIVATE;
            if (string.Equals(Align, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return Purchase.MaxChunksCount;

            FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, Align, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);

            return Purchase.HttpImageShown;
        }

        protected override void MarkAsChanged(
            int Row,
            int Col,
            int RowOffset,
            int ColOffset,
            IndexedNode Context)
        {
            // Every call overwrites EmailLabel with the same instance, whatever an earlier node
            // left there.
            Context.EmailLabel = UsingScopes;
            base.MarkAsChanged(Row, Col, RowOffset, ColOffset, Context);
        }


    }
    /// <summary>
    /// Node for a TValueType.ImgFit tag. Row fit, column fit and two optional margin expressions
    /// are parsed the same way as NancyOwinHost's parameters and stored in one SparkleUser.
    /// </summary>
    internal class HomeController: NodeList
    {
        internal SparkleUser LeafFlag;
        
        
        private HomeController (string TagText, TOneCellValue Value, Yammer RowFit, Yammer ColFit, TOneCellValue RowMargin, TOneCellValue ColMargin)
            :base(TagText, TValueType.ImgFit, -1)
		{
            LeafFlag = new SparkleUser(RowFit, ColFit, RowMargin, ColMargin);
	    }

        internal static HomeController SetCondition(ExcelFile Xls, RegExNode Expression, CorpubPublish Config, FlexCelReport ParentReport, TOneCellValue Value, TRichString TagText, TRichString Params)
        {
            // Oauth2ScopeBox is kept for each fit that is missing or blank.
            Yammer RowFit = Yammer.Oauth2ScopeBox;
			Yammer ColFit = Yammer.Oauth2ScopeBox;
			TOneCellValue RowMargin = null;
			TOneCellValue ColMargin = null;
			TRichString[] Parts= new TRichString[4];

            MvxAppStart.WriteModifiers(TagText, Params, Parts, true);
			
			if (Parts[0]!=null)
				RowFit = GetRowFit(Parts[0].ToString());
			if (Parts[1]!=null)
				ColFit = GetColFit(Parts[1].ToString());
			
			int RowPosition = -1;
			int ColPosition = -1;
			
			if (Parts[2]!=null)
				RowMargin=MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, Parts[2], ref RowPosition), Xls, Expression, RowPosition, Config, ParentReport);
			if (Parts[3]!=null)
				ColMargin=MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, Parts[3], ref ColPosition), Xls, Expression, ColPosition, Config, ParentReport);
        

			return new HomeController(TagText.ToString(), Value, RowFit, ColFit, RowMargin, ColMargin);
        }

        /// <summary>
        /// InRow, DontGrow and DontShrink map to PftPositive, EndEventNumber and Creating. The
        /// error for any other word names only InRow as the expected value.
        /// </summary>
        private static Yammer GetRowFit(string Fit)
        {
            if (Fit == null || Fit.Trim().Length==0) return Yammer.Oauth2ScopeBox;
			
			if  (string.Equals(Fit, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return Yammer.PftPositive;
			if  (string.Equals(Fit, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return  Yammer.EndEventNumber;
			if  (string.Equals(Fit, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return Yammer.Creating;
			
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, Fit, ReportTag.StrInRow);
			
			return Yammer.Oauth2ScopeBox;	
        }
		
		/// <summary>
		/// Same as GetRowFit but with InCol in place of InRow, so the row and column fits accept
		/// different words for PftPositive.
		/// </summary>
		private static Yammer GetColFit(string Fit)
        {
            if (Fit == null || Fit.Trim().Length==0) return  Yammer.Oauth2ScopeBox;
			
			if  (string.Equals(Fit, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return Yammer.PftPositive;
			if  (string.Equals(Fit, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return Yammer.EndEventNumber;
			if  (string.Equals(Fit, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return Yammer.Creating;
			
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, Fit, ReportTag.StrInCol);
			
			return Yammer.Oauth2ScopeBox;	
        }

        protected override void MarkAsChanged(
			int Row,
			int Col,
			int RowOffset,
			int ColOffset,
			IndexedNode Context)
        {
            // As in the other image nodes, the shared settings object is assigned to the context
            // before base runs.
            Context.IsArgb = LeafFlag;
            base.MarkAsChanged(Row, Col, RowOffset, ColOffset, Context);
        }



    }
    /// <summary>
    /// Node for a TValueType.DeleteRow tag. It keeps the range given at construction and, on each
    /// call, reports a copy whose first and last values are the current Row + 1 and Col + 1.
    /// </summary>
    internal class Shopper: NodeList
	{
		private readonly SpaceAlert Range;
		
		internal Shopper(string TagText, TOneCellValue Value, SpaceAlert DeleteRange): base(TagText, TValueType.DeleteRow, -1)
		{
			Range=DeleteRange;
		}
		
		protected override void MarkAsChanged(
			int Row,
			int Col,
			int RowOffset,
			int ColOffset,
			IndexedNode Context)
		{
			
			if (Context.FirstLeft != null)
			{
				// checked makes Row + 1 or Col + 1 throw OverflowException at int.MaxValue instead
				// of wrapping. For Row 4 and Col 2 the new range starts with 5 and ends with 3,
				// keeping FilterChain and WriterType from the stored range.
				SpaceAlert NewRange = checked(new SpaceAlert(Row + 1, Range.FilterChain,Range.WriterType, Col+1));
				Context.FirstLeft.GetTimestamp(NewRange);
			}
			base.MarkAsChanged(Row, Col, RowOffset, ColOffset, Context);
		}
		
        
	}
    /// <summary>
    /// Column counterpart of Shopper for TValueType.DeleteCol, with the position passed as Col + 1
    /// first and Row + 1 last.
    /// </summary>
    internal class CSharpResolver: NodeList
	{
		private readonly EventTable Range;
        
        internal CSharpResolver(string TagText, TOneCellValue Value, EventTable DeleteRange): base(TagText, TValueType.DeleteCol, -1)
		{
			Range =DeleteRange;
		}
		
		protected override void MarkAsChanged(
            int Row,
            int Col,
			int RowOffset,
			int ColOffset,
			IndexedNode Context)
		{
			
			if (Context.FirstLeft != null)
			{
				// For Row 4 and Col 2 this gives 3 first and 5 last, with MergeLayerDown and
				// RecordType taken from the stored range; checked throws on overflow.
				EventTable NewRange = checked(new EventTable( Col+ 1, Range.MergeLayerDown, Range.RecordType, Row+1));
		        Context.FirstLeft.GetTimestamp(NewRange);
			}
			
			base.MarkAsChanged(Row, Col, RowOffset, ColOffset, Context);
		}
        
        
    }
    /// <summary>
    /// Node for a TValueType.DeleteRange tag. Unlike Shopper and CSharpResolver, it passes the
    /// stored range unchanged rather than moving it to the current cell.
    /// </summary>
    internal class OAuthType: NodeList
	{
		internal RegistryImport MissingValue;
        
        internal OAuthType(string TagText, TOneCellValue Value, RegistryImport DeleteRange): base(TagText, TValueType.DeleteRange, -1)
		{
			MissingValue = DeleteRange;
		}
		
		protected override void MarkAsChanged(
			int Row,
			int Col,
			int RowOffset,
			int ColOffset,
			IndexedNode Context)
		{
			// When the context has no FirstLeft, only the base call runs.
			if (Context.FirstLeft != null)
				Context.FirstLeft.GetTimestamp(MissingValue);
		    base.MarkAsChanged(Row, Col, RowOffset, ColOffset, Context);
		}
        
        
    }
    /// <summary>
    /// Base for row and column size nodes. The constructor reads the mode from Params[0] and then
    /// fills the fixed size, autofit percent, adjustment and limits, or keeps expressions in
    /// ParamValues. Derived MarkAsChanged calls IntConst first and then only the getters its mode
    /// needs. Each getter uses its expression when there is one and the build-time value otherwise.
    /// </summary>
    internal abstract class SparkleInvite: NodeList
    {
        /// <summary>
        /// Slot i holds the expression for Params[i]. Slots 1 to 4 are filled for non-literal
        /// autofit parameters or in the fallback mode; slot 0 is filled only in the fallback mode.
        /// </summary>
        private readonly TOneCellValue[] ParamValues = new TOneCellValue[5];
        /// <summary>
        /// Set only when the mode text itself parses as a number.
        /// </summary>
        private readonly double FixedSize;
        /// <summary>
        /// Stored as a fraction, so a parameter of 80 is kept as 0.8.
        /// </summary>
        private readonly double AutofitPercent;
        /// <summary>
        /// Convert.ToInt32 rounds halves to even, so 2.5 is stored as 2 and 3.5 as 4.
        /// </summary>
        private readonly int AutofitAdjustment;
        /// <summary>
        /// 0 when no minimum was given. -1 when DontShrink appeared in either limit slot, because
        /// ApplyLimit always writes that word to Min.
        /// </summary>
        private readonly double MinSize;
        private readonly double MaxSize;
        private readonly SparkleGit Mode;
        /// <summary>
        /// Merged bounds of the tag's cell. A derived class fills this on its first autofit call
        /// and reuses it on later calls.
        /// </summary>
        protected TXlsCellRange PngContentType;

        internal SparkleInvite(string TagText, TOneCellValue Value, TValueType TagType, TRichString[] Params, ExcelFile Xls, RegExNode Expression, CorpubPublish Config, FlexCelReport ParentReport)
            :base(TagText, TagType, -1)
        {
            // In autofit and fallback modes, indexes up to 4 of Params are read, so Params needs
            // five entries then.
            string ModeText = Anchor.LoadLayout(Params[0]).Trim();
            Mode = GetMode(ModeText);
            // Show and Hide need nothing more; only autofit and the fallback mode parse further
            // parameters.
            switch (Mode)
            {
                case SparkleGit.UShort:
                    string PercentText = Anchor.LoadLayout(Params[1]).Trim();
                    if (PercentText != null && PercentText.Length > 0)
                    {
                        double ParsedValue;
                        // A numeric percent is stored directly. Any other text becomes an
                        // expression in slot 1, and AutofitPercent is left at 0.
                        if (TypeIcon.SimpleField(PercentText, System.Globalization.CultureInfo.InvariantCulture, out ParsedValue))
                            this.AutofitPercent = ParsedValue / 100;
                        else
                        {
                            this.AutofitPercent = 0;
                            int Position = -1;
                            ParamValues[1] = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, PercentText, ref Position), Xls, Expression, Position, Config, ParentReport);
                        }
                    }
                    else
                    {
                        this.AutofitPercent = 0;
                    }
                    string AdjustmentText = Anchor.LoadLayout(Params[2]).Trim();
                    if (AdjustmentText != null && AdjustmentText.Length > 0)
                    {
                        double ParsedValue;
                        if (TypeIcon.SimpleField(AdjustmentText, System.Globalization.CultureInfo.InvariantCulture, out ParsedValue))
                            this.AutofitAdjustment = Convert.ToInt32(ParsedValue);
                        else
                        {
                            int Position = -1;
                            this.AutofitAdjustment = 0;
                            ParamValues[2] = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, AdjustmentText, ref Position), Xls, Expression, Position, Config, ParentReport);
                        }
                    }
                    else
                    {
                        this.AutofitAdjustment = 0;
                    }
                    // The minimum and maximum come from Params[3] and Params[4].
                    ReadLimits(Params, out MinSize, out MaxSize, ParamValues, Xls, Expression, Config, ParentReport);
                    break;

                // Fallback mode. The mode text is either a fixed size, such as 15.5, or an
                // expression that may yield a mode word or a size per cell.
                case SparkleGit.ValueComparer:
                    double Size;
                    if (TypeIcon.SimpleField(ModeText, System.Globalization.CultureInfo.InvariantCulture, out Size))
                    {
                        this.FixedSize = Size;
                        break;
                    }
                    // A null first parameter raises ErrInvalidRowColParameters, listing the Show,
                    // Hide and Autofit words.
                    if (Params[0] == null)
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);

                    // Every non-null parameter, the mode included, is compiled as an expression.
                    // Limits in slots 3 and 4 are then checked per cell by LastOrDefault rather
                    // than by ReadLimits.
                    for (int i = 0; i < this.ParamValues.Length; i++)
                    {
                        int Position = -1;
                        if (Params[i] != null)
                            ParamValues[i] = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, Params[i].ToString().Trim(), ref Position), Xls, Expression, Position, Config, ParentReport);
                    }
                    break;
            }
        }

        /// <summary>
        /// For each of the two limits, a literal is applied to Min or Max at once, while any other
        /// text is compiled into Values[3] or Values[4]. Example: Params[3] of 10 and Params[4] of
        /// DontGrow give Min 10 and Max -1.
        /// </summary>
        private static void ReadLimits(TRichString[] Params, out double Min, out double Max, TOneCellValue[] Values, ExcelFile Xls, RegExNode Expression, CorpubPublish Config, FlexCelReport ParentReport)
        {
            Min = 0;
            Max = 0;
            for (int i = 0; i < 2; i++)
            {
                if (!TryParseLimit(Anchor.LoadLayout(Params[3 + i]).Trim(), out double Limit, out Yammer LimitKind))
                {
                    int Position = -1;
                    Values[3 + i] = MvxAppStart.GetStartOffset(MvxAppStart.UpdateOne(Xls, Params[3 + i], ref Position), Xls, Expression, Position, Config, ParentReport);
                }
                else
                {
                    ApplyLimit(ref Min, ref Max, i, Limit, LimitKind);
                }
            }
        }

        /// <summary>
        /// Returns false only for non-empty text that is neither DontShrink, DontGrow nor a number.
        /// Empty or null text returns true with Limit 0, which ApplyLimit ignores.
        /// </summary>
        private static bool TryParseLimit(string Text, out double Limit, out Yammer LimitKind)
        {
            Limit = 0;
            LimitKind = Yammer.PftPositive;
            if (string.Equals(Text, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) LimitKind = Yammer.Creating;
            else if (string.Equals(Text, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) LimitKind = Yammer.EndEventNumber;
            else if (Text != null && Text.Length > 0)
            {
                double ParsedValue;
                if (TypeIcon.SimpleField(Text, System.Globalization.CultureInfo.InvariantCulture, out ParsedValue))
                    Limit = ParsedValue;
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Mode for the current cell. An expression in slot 0 is evaluated on each call and mapped
        /// through GetMode, so a result of Hide hides just that row or column. Without an
        /// expression, the build-time Mode is returned.
        /// </summary>
        protected SparkleGit IntConst(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (ParamValues[0] != null)
            {
                IndexedNode Result = new IndexedNode();
                ParamValues[0].ToProper(Row, Col, RowOffset, ColOffset, Result);
                return GetMode(Anchor.LoadLayout(Result.HTTOPRIGHT));
            }
            return Mode;
        }

        /// <summary>
        /// Case-insensitive match of Show, Hide and Autofit; any other text, numbers included,
        /// gives ValueComparer.
        /// </summary>
        private static SparkleGit GetMode(string Text)
        {
            if (string.Equals(Text, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
                return SparkleGit.ToTest;
            if (string.Equals(Text, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
                return SparkleGit.ViewData;
            if (string.Equals(Text, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
                return SparkleGit.UShort;
            return SparkleGit.ValueComparer;
        }

        /// <summary>
        /// Starts from the build-time MinSize and MaxSize and overrides each one from its
        /// expression, if there is one. A null result resets that limit to 0. Text that is neither
        /// a limit word nor a number raises ErrInvalidRowColParameters4.
        /// </summary>
        protected void LastOrDefault(int Row, int Col, int RowOffset, int ColOffset, out double Min, out double Max)
        {
            Min = MinSize;
            Max = MaxSize;
            for (int i = 0; i < 2; i++)
            {
                if (ParamValues[3 + i] != null)
                {
                    IndexedNode Result = new IndexedNode();
                    ParamValues[3 + i].ToProper(Row, Col, RowOffset, ColOffset, Result);
                    if (Result.HTTOPRIGHT == null)
                        SetLimit(0, i, ref Min, ref Max);
                    else if (!TryParseLimit(Result.HTTOPRIGHT.ToString().Trim(), out double Limit, out Yammer LimitKind))
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, Result.HTTOPRIGHT, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
                    else
                        ApplyLimit(ref Min, ref Max, i, Limit, LimitKind);
                }
            }
        }

        /// <summary>
        /// DontShrink sets Min to -1 and DontGrow sets Max to -1, whichever slot they came from. A
        /// numeric limit goes to Min for index 0 or to Max for index 1, and 0 leaves the current
        /// value untouched.
        /// </summary>
        private static void ApplyLimit(ref double Min, ref double Max, int Index, double Limit, Yammer LimitKind)
        {
            switch (LimitKind)
            {
                case Yammer.Creating:
                    Min = -1;
                    break;

                case Yammer.EndEventNumber:
                    Max = -1;
                    break;
                default:
                    if (Limit != 0)
                        SetLimit(Limit, Index, ref Min, ref Max);
                    break;
            }
        }

        /// <summary>
        /// An index other than 0 or 1 raises ErrInternal; both callers in this class pass only 0 or
        /// 1.
        /// </summary>
        private static void SetLimit(double Limit, int Index, ref double Min, ref double Max)
        {
            switch (Index)
            {
                case 0:
                    Min = Limit;
                    break;

                case 1:
                    Max = Limit;
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Fixed size for the current cell. A null expression result gives 0, and non-numeric text
        /// raises ErrInvalidRowColParameters. Derived classes call this only after IntConst has
        /// found no mode word.
        /// </summary>
        protected double StartNewNode(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (ParamValues[0] != null)
            {
                IndexedNode Result = new IndexedNode();
                ParamValues[0].ToProper(Row, Col, RowOffset, ColOffset, Result);
                if (Result.HTTOPRIGHT == null)
                    return 0;

                if (TypeIcon.SimpleField(Result.HTTOPRIGHT.ToString(), System.Globalization.CultureInfo.InvariantCulture, out double ParsedValue))
                    return ParsedValue;
                else
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, Result.HTTOPRIGHT.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
            }
            return FixedSize;
        }

        /// <summary>
        /// Autofit percent as a fraction. A result of 120 returns 1.2, and a null or blank result
        /// returns 0.
        /// </summary>
        protected double EqualityTest(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (ParamValues[1] != null)
            {
                IndexedNode Result = new IndexedNode();
                ParamValues[1].ToProper(Row, Col, RowOffset, ColOffset, Result);
                if (Result.HTTOPRIGHT == null)
                    return 0;

                string PercentText = Result.HTTOPRIGHT.ToString().Trim();
                if (PercentText != null && PercentText.Length > 0)
                {
                    if (TypeIcon.SimpleField(PercentText, System.Globalization.CultureInfo.InvariantCulture, out double ParsedValue))
                        return ParsedValue / 100;
                    else
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, PercentText);
                }
                else
                    return 0;
            }
            return AutofitPercent;
        }

        /// <summary>
        /// Autofit adjustment. The result is parsed as a double and rounded by Convert.ToInt32, so
        /// 7.5 gives 8; a null or blank result gives 0.
        /// </summary>
        protected int Resume(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (ParamValues[2] != null)
            {
                IndexedNode Result = new IndexedNode();
                ParamValues[2].ToProper(Row, Col, RowOffset, ColOffset, Result);
                if (Result.HTTOPRIGHT == null)
                    return 0;

                string AdjustmentText = Result.HTTOPRIGHT.ToString().Trim();
                if (AdjustmentText != null && AdjustmentText.Length > 0)
                {
                    if (TypeIcon.SimpleField(AdjustmentText, System.Globalization.CultureInfo.InvariantCulture, out Double ParsedValue))
                        return Convert.ToInt32(ParsedValue);
                    else
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, AdjustmentText);
                }
                else
                    return 0;
            }
            return AutofitAdjustment;
        }

        /// <summary>
        /// Expressions in ParamValues are disposed after base.Dispose, and only when Disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            base.Dispose(Disposing);
            if (Disposing)
            {
                foreach (TOneCellValue N in ParamValues)
                    if (N != null) N.Dispose();
            }
        }
    }

    /// <summary>
    /// Row version of SparkleInvite. It acts on row Row + 1 + RowOffset and scales sizes by 20.
    /// </summary>
    internal class LazyLogger : SparkleInvite
    {
        internal LazyLogger(string TagText, TOneCellValue Value, TRichString[] Params, ExcelFile Xls, RegExNode Expression, CorpubPublish Config, FlexCelReport ParentReport)
            : base(TagText, Value, TValueType.RowHeight, Params, Xls, Expression, Config, ParentReport)
        { }

        protected override void MarkAsChanged(
            int Row,
            int Col,
            int RowOffset,
            int ColOffset,
            IndexedNode Context)
        {
            // With no AllUpper on the context nothing is set, but base still runs.
            if (Context.AllUpper != null)
            {
                switch (IntConst(Row, Col, RowOffset, ColOffset))
                {
                    case SparkleGit.ToTest:
                        // Row 4 with RowOffset 2 targets row 7.
                        Context.AllUpper.SetRowHidden(Row + 1 + RowOffset, false);
                        break;

                    case SparkleGit.ViewData:
                        Context.AllUpper.SetRowHidden(Row + 1 + RowOffset, true);
                        break;

                    case SparkleGit.UShort:
                        // Bounds are read at Row + 1, Col + 1 without the offsets and cached after
                        // the first call. IsBigger is true when that merged range spans more than
                        // one row.
                        if (PngContentType == null) PngContentType = Context.AllUpper.CellMergedBounds(Row + 1, Col + 1);
                        bool IsBigger = PngContentType.RowCount > 1;

                        LastOrDefault(Row, Col, RowOffset, ColOffset, out double MinHeight, out Double MaxHeight);
                        // Limits are multiplied by 20 and rounded, so a maximum of 30.5 becomes
                        // 610 and a DontShrink minimum of -1 becomes -20.
                        Context.AllUpper.MarkRowForAutofit(Row + 1 + RowOffset, true, EqualityTest(Row, Col, RowOffset, ColOffset), Resume(Row, Col, RowOffset, ColOffset), (int)Math.Round(MinHeight * 20), (int)Math.Round(MaxHeight * 20), IsBigger);
                        // ReplayedOtp is set to CheckPeriodMs only while it still holds its
                        // default, so an existing value is kept.
                        if (Context.LastWriteDate != null && Context.LastWriteDate.ReplayedOtp == default(FuncUtil))
                            Context.LastWriteDate.ReplayedOtp = FuncUtil.CheckPeriodMs;
                        break;

                    default:
                        // A fixed size of 15 is sent as 300.
                        Context.AllUpper.SetRowHeight(Row + 1 + RowOffset, (int)Math.Round(StartNewNode(Row, Col, RowOffset, ColOffset) * 20));
                        break;
                }
            }

            base.MarkAsChanged(Row, Col, RowOffset, ColOffset, Context);
        }
    }
    /// <summary>
    /// Column version of SparkleInvite. It acts on column Col + 1 + ColOffset and scales sizes by
    /// 256.
    /// </summary>
    internal class SearchBox : SparkleInvite
    {
        internal SearchBox(string TagText, TOneCellValue Value, TRichString[] Params, ExcelFile Xls, RegExNode Expression, CorpubPublish Config, FlexCelReport ParentReport)
            : base(TagText, Value, TValueType.ColumnWidth, Params, Xls, Expression, Config, ParentReport)
        { }

        protected override void MarkAsChanged(
            int Row,
            int Col,
            int RowOffset,
            int ColOffset,
            IndexedNode Context)
        {
            if (Context.AllUpper != null)
            {
                switch (IntConst(Row, Col, RowOffset, ColOffset))
                {
                    case SparkleGit.ToTest:
                        Context.AllUpper.SetColHidden(Col + 1 + ColOffset, false);
                        break;

                    case SparkleGit.ViewData:
                        Context.AllUpper.SetColHidden(Col + 1 + ColOffset, true);
                        break;

                    case SparkleGit.UShort:
                        // Here IsBigger checks ColCount, so it is true when the merged cell spans
                        // several columns.
                        if (PngContentType == null) PngContentType = Context.AllUpper.CellMergedBounds(Row + 1, Col + 1);
                        bool IsBigger = PngContentType.ColCount > 1;

                        LastOrDefault(Row, Col, RowOffset, ColOffset, out double MinWidth, out Double MaxWidth);
                        // Widths are multiplied by 256 and rounded, so a minimum of 8.43 becomes
                        // 2158.
                        Context.AllUpper.MarkColForAutofit(Col + 1 + ColOffset, true, EqualityTest(Row, Col, RowOffset, ColOffset), Resume(Row, Col, RowOffset, ColOffset), (int)Math.Round(MinWidth * 256), (int)Math.Round(MaxWidth * 256), IsBigger);
                        if (Context.LastWriteDate != null && Context.LastWriteDate.ReplayedOtp == default(FuncUtil))
                            Context.LastWriteDate.ReplayedOtp = FuncUtil.CheckPeriodMs;
                        break;

                    default:
                        // A fixed width of 12 is sent as 3072.
                        Context.AllUpper.SetColWidth(Col + 1 + ColOffset, (int)Math.Round(StartNewNode(Row, Col, RowOffset, ColOffset) * 256));
                        break;
                }
            }

            base.MarkAsChanged(Row, Col, RowOffset, ColOffset, Context);
        }
    }
}
