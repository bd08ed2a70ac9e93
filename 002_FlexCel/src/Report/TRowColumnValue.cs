/*
 * Abstract base for row and column tags that carry a visibility mode and autofit parameters. The
 * constructor reads the first argument as a show, hide or autofit keyword, or else as a number or
 * an expression. In autofit mode, arguments 1 to 4 (percent adjustment, fixed adjustment, shrink
 * limit, grow limit) are stored as constants when they parse, or compiled into the matching
 * Expressions slot when they do not. Subclasses call the Get methods for each cell; each evaluates
 * its slot's expression when one exists, and returns the stored constant otherwise. Dispose
 * releases the compiled expressions.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal abstract class TRowColumnValue: TFormatDictionaries
	{
		private readonly TwoController Visibility;
		private readonly double VisibilityValue;
		private readonly double Adjustment;
		protected TXlsCellRange CellRange;
		private readonly int AdjustmentFixed;
		private readonly double ShrinkLimit;
		private readonly double GrowLimit;
		/// <summary>
		/// The slots hold expressions for visibility, adjustment, fixed adjustment, shrink limit
		/// and grow limit, in that order. A null slot means the matching constant field applies.
		/// </summary>
		private TOneCellValue[] Expressions = new TOneCellValue[5];

		//0 is visibility
		internal TRowColumnValue(string Name, TOneCellValue Owner, TValueType Type, TRichString[] Arguments, ExcelFile xls, JsonTokenType TokenType, LayoutParser FirstToken, FlexCelReport InScript): base(Name, Type, -1)
		{
			string vis = Arguments[0].Randomize().Trim();
			Visibility = NameToCode(vis);
			// Show and hide need nothing beyond the keyword; only autofit and unrecognised text
			// read more arguments.
			switch (Visibility)
			{ 
				case TwoController.Escaped:
					string loadStr = Arguments[1].Randomize().Trim();

					if (loadStr != null && loadStr.Length > 0)
					{
						double d = 0;
						// "120" gives an Adjustment of 1.2. Text that is not a number is compiled
						// into slot 1 and the constant stays 0.
						if (StringMapper.SignatureTest(loadStr, CultureInfo.InvariantCulture, out d))
							this.Adjustment = d / 100;
						else
						{
							this.Adjustment = 0;
							int pos = -1;
							Expressions[1] = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(xls, new TRichString(loadStr), ref pos), xls, TokenType, pos, FirstToken, InScript);
						}
					}
					else this.Adjustment = 0;

					string heightStr = Arguments[2].Randomize().Trim();
					if (heightStr != null && heightStr.Length > 0)
					{
						double d = 0;
						if (StringMapper.SignatureTest(heightStr, CultureInfo.InvariantCulture, out d))
							this.AdjustmentFixed = Convert.ToInt32(d);
						else
						{
							int pos = -1; 
                            this.AdjustmentFixed = 0;
							Expressions[2] = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(xls, new TRichString(heightStr), ref pos), xls, TokenType, pos, FirstToken, InScript);
						}
					}
					else this.AdjustmentFixed = 0;

					ReadLimits(Arguments, out this.ShrinkLimit, out this.GrowLimit, Expressions, xls, TokenType, FirstToken, InScript); 
					break;
				// Text that is not a keyword is either a number, kept in VisibilityValue, or makes
				// every non-null argument a compiled expression. In both cases Visibility stays
				// AutoLoggerName.
				case TwoController.AutoLoggerName:
					double ad = 0;
					if (StringMapper.SignatureTest(vis, CultureInfo.InvariantCulture, out ad))
					{
						this.VisibilityValue = ad;
						break;
					}
		
					if (Arguments[0] == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
					for (int i = 0; i < Expressions.Length; i++) 
					{
						int pos = -1; 
						if (Arguments[i] != null) Expressions[i] = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(xls, new TRichString(Arguments[i].ToString().Trim()), ref pos), xls, TokenType, pos, FirstToken, InScript); 
					}
					break;
			}
		}

		/// <summary>
		/// Handles arguments 3 and 4 as shrink and grow in that order. Each one is a keyword, a
		/// number, empty, or else compiled into Values[3 + i].
		/// </summary>
		private static void ReadLimits(TRichString[] Arguments, out double Shrink, out double Grow, TOneCellValue[] Values, ExcelFile xls, JsonTokenType TokenType, LayoutParser FirstToken, FlexCelReport InScript)
		{
			Shrink = 0;
			Grow = 0;
			for (int i = 0; i < 2; i++)
			{
				double d;
				SourceRecorder restriction;
				if (!TryParseLimit(Arguments[3 + i].Randomize().Trim(), out d, out restriction))
				{
					int pos = -1; 
                    Values[3 + i] = ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(xls, Arguments[3 + i], ref pos), xls, TokenType, pos, FirstToken, InScript);
				}
				else ApplyLimit(ref Shrink, ref Grow, i, d, restriction);
			}
		}

		/// <summary>
		/// Returns false only for non-empty text that is neither keyword nor number. Null or empty
		/// text succeeds with value 0 and DataStrategy, which leaves the limit unchanged.
		/// </summary>
		private static bool TryParseLimit(string dontShrinkOrGrow, out double V, out SourceRecorder restriction)
		{
			V = 0;
			restriction = SourceRecorder.DataStrategy;
			if (String.Equals(dontShrinkOrGrow, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) restriction = SourceRecorder.RecordLength;
			else if (String.Equals(dontShrinkOrGrow, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) restriction = SourceRecorder.TextWrapping;
			else if (dontShrinkOrGrow != null && dontShrinkOrGrow.Length > 0)
			{
				double d = 0;
				if (StringMapper.SignatureTest(dontShrinkOrGrow, CultureInfo.InvariantCulture, out d))
					V = d;
				else return false;
			}
			return true;
		}

        /// <summary>
        /// The evaluated text goes through the same keyword mapping. A numeric result therefore
        /// comes back as AutoLoggerName, and its number is read with GetVisibilityValue.
        /// </summary>
        protected TwoController GetVisibility(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Expressions[0] != null)
            {
                SingletonCache sc = new SingletonCache();
                Expressions[0].UnclosedTest(Row, Col, RowOffset, ColOffset, sc);
                return NameToCode(sc.ShouldHandle.Randomize());
            }
            else
                return Visibility;
        }

        private static TwoController NameToCode(string vis)
        {
            if (String.Equals(vis, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
                return TwoController.ListView;
            else if (String.Equals(vis, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
                return TwoController.Distance;
            else if (String.Equals(vis, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
                return TwoController.Escaped;
            else
                return TwoController.AutoLoggerName;
        }

        /// <summary>
        /// Starts from the constant limits and lets each evaluated slot override them. A null
        /// result sets that limit to 0, and text that fails to parse throws.
        /// </summary>
        protected void GetLimits(int Row, int Col, int RowOffset, int ColOffset, out double Shrink, out double Grow)
        {
            Shrink = ShrinkLimit;
            Grow = GrowLimit;
            for (int i = 0; i < 2; i++) 
	        {
		        if (Expressions[i + 3] != null) 
		        {
			        SingletonCache sc = new SingletonCache();
			        Expressions[i + 3].UnclosedTest(Row, Col, RowOffset, ColOffset, sc);
			        if (sc.ShouldHandle == null) 
			        {
						SetLimit(0, i, ref Shrink, ref Grow);
			        }
			        else
			        {
				        double d;
                        SourceRecorder limitKind;
                        if (!TryParseLimit(sc.ShouldHandle.ToString().Trim(), out d, out limitKind))
                            FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, sc.ShouldHandle, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
                        ApplyLimit(ref Shrink, ref Grow, i, d, limitKind);
			        }
		        }
	        }
        }

        /// <summary>
        /// The keywords act on their own limit whatever the slot, so DontShrink given as the grow
        /// argument still sets Shrink to -1. A numeric 0 leaves the current limit as it is.
        /// </summary>
        private static void ApplyLimit(ref double Shrink, ref double Grow, int Index, double Value, SourceRecorder Kind)
        {
	        switch (Kind)
	        {
		        case SourceRecorder.RecordLength: Shrink = -1; break;
		        case SourceRecorder.TextWrapping: Grow = -1; break;
		        default: if (Value != 0) SetLimit(Value, Index, ref Shrink, ref Grow); break;
	        }
        }

        /// <summary>
        /// Index 0 is the shrink limit and index 1 the grow limit; any other index is an internal
        /// error.
        /// </summary>
        private static void SetLimit(double Value, int Index, ref double Shrink, ref double Grow)
        {
	        switch (Index)
	        {
		        case 0: Shrink = Value;
				  break;
		        case 1: Grow = Value;
				  break;
		        default: FlxMessages.ThrowException(FlxErr.ErrInternal);
				  break;
	        }
        }

        /// <summary>
        /// A null result counts as 0, and a result that is not a number throws the row/column
        /// parameter error.
        /// </summary>
        protected double GetVisibilityValue(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Expressions[0] != null)
            {
                SingletonCache sc = new SingletonCache();
                Expressions[0].UnclosedTest(Row, Col, RowOffset, ColOffset, sc);
                if (sc.ShouldHandle == null)
                    return 0;

                double d;
                if (StringMapper.SignatureTest(sc.ShouldHandle.ToString(), CultureInfo.InvariantCulture, out d))
                    return d;

                FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, sc.ShouldHandle.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
            }

            return VisibilityValue;
        }

        /// <summary>
        /// Uses the same percent-to-fraction rule as the constructor, so "80" gives 0.8. A null
        /// result or blank text gives 0.
        /// </summary>
        protected double GetAdjustment(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Expressions[1] != null)
            {
                SingletonCache sc = new SingletonCache();
                Expressions[1].UnclosedTest(Row, Col, RowOffset, ColOffset, sc);
                if (sc.ShouldHandle == null)
                    return 0;

                string s = sc.ShouldHandle.ToString().Trim();
                if (s != null && s.Length > 0)
                {
                    double d;
                    if (StringMapper.SignatureTest(s, CultureInfo.InvariantCulture, out d))
                        return d / 100;
                    else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, s);
                }
                return 0;
            }

            return Adjustment;
        }

        /// <summary>
        /// The evaluated number is rounded with Convert.ToInt32, and a null result or blank text
        /// gives 0.
        /// </summary>
        protected int GetAdjustmentFixed(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Expressions[2] != null)
            {
                SingletonCache sc = new SingletonCache();
                Expressions[2].UnclosedTest(Row, Col, RowOffset, ColOffset, sc);
                if (sc.ShouldHandle == null)
                    return 0;

                string s = sc.ShouldHandle.ToString().Trim();
                if (s != null && s.Length > 0)
                {
                    double d;
                    if (StringMapper.SignatureTest(s, CultureInfo.InvariantCulture, out d))
                        return Convert.ToInt32(d);
                    else FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, s);
                }
                return 0;
            }

            return AdjustmentFixed;
        }

		/// <summary>
		/// Disposes the base first, then every compiled expression in the slots, skipping empty
		/// ones.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				foreach (var oneValue in Expressions)
				{
					if (oneValue != null)oneValue.Dispose();
				}
			}
		}

    }
}
