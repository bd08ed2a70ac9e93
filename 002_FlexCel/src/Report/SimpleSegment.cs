/*
 * Common base for the row-height and column-width tags. The constructor reads the first argument
 * as show, hide, autofit or anything else. For anything else it keeps a literal size or compiles
 * the arguments; for autofit it reads a percent adjustment, a fixed adjustment and minimum and
 * maximum limits. Literals go into readonly defaults and expressions into Params: slot 0 holds
 * action or size, 1 the percent, 2 the fixed adjustment, 3 and 4 the limits. Each getter evaluates
 * its slot when filled and otherwise returns the default.
 */
using System;

namespace FlexCel.Report
{
	 internal abstract class SimpleSegment: SystemTime
	{
        private readonly double FixedSize;
        private readonly double Adjustment;
        private readonly int AdjustmentFixed;
        private readonly double DefaultMinSize;
        private readonly double DefaultMaxSize;

        private readonly Service1 DefaultAction;
        /// <summary>
        /// A slot stays null when its argument was a literal or absent; Dispose releases the filled
        /// ones.
        /// </summary>
        private readonly TOneCellValue[] Params = new TOneCellValue[5];

        /// <summary>
        /// Filled lazily by derived classes from the template cell's merge, then kept for later
        /// evaluations.
        /// </summary>
        protected FlexCel.Core.TXlsCellRange MergedRange;

        internal SimpleSegment(string TagText, TOneCellValue Value, TValueType TagType,  FlexCel.Core.TRichString[] Args, FlexCel.Core.ExcelFile Xls, NonceDataTable DataSources, BsonBinaryType Context, FlexCelReport Owner)
			:base(TagText, TagType, -1)
		{
            // Args[0] is read unconditionally, and later code indexes Args up to 4, so the array
            // is expected to have at least five entries.
            string s = FlexCel.Core.CustomLanguage.GetSecondaries(Args[0]).Trim();
            DefaultAction = ParseAction(s);
			switch(DefaultAction)
			{
				// Neither show, hide nor autofit. A plain number such as "18.5" becomes FixedSize;
				// otherwise every non-null argument is compiled, including Args[0], so the action
				// and the size are worked out on each evaluation.
				case Service1.AskForDuration:
					double d;
					if (FlexCel.Core.DoubleClass.TestYearChange(s, System.Globalization.CultureInfo.InvariantCulture, out d))
					{
						FixedSize = d;
					}
					else
					{
						if (Args[0] == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);

						for (int i = 0; i < Params.Length; i++)
						{
							int Pos = -1;
							if (Args[i] != null)
							{
								Params[i] = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(Xls, (FlexCel.Core.TRichString)Args[i].ToString().Trim(), ref Pos), Xls, DataSources, Pos, Context, Owner);
							}
						}
					}				
					break;

				// Autofit: a numeric adjustment is a percent, so "110" is stored as 1.1. A
				// non-numeric one is compiled into Params[1], and the literal default stays 0.
				case Service1.OneCryptoKey:
                    {
                        string AdjustmentText = FlexCel.Core.CustomLanguage.GetSecondaries(Args[1]).Trim();
                        if (AdjustmentText != null && AdjustmentText.Length > 0)
                        {
                            double d1;
                            if (FlexCel.Core.DoubleClass.TestYearChange(AdjustmentText, System.Globalization.CultureInfo.InvariantCulture, out d1))
                            {
                                Adjustment = d1 / 100;
                            }
                            else
                            {
                                Adjustment = 0;
                                int Pos = -1;
                                Params[1] = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(Xls, (FlexCel.Core.TRichString)AdjustmentText, ref Pos), Xls, DataSources, Pos, Context, Owner);
                            }
                        }
                        else Adjustment = 0;


                        string AdjustmentFixedText = FlexCel.Core.CustomLanguage.GetSecondaries(Args[2]).Trim();
                        if (AdjustmentFixedText != null && AdjustmentFixedText.Length > 0)
                        {
                            double d2;
                            if (FlexCel.Core.DoubleClass.TestYearChange(AdjustmentFixedText, System.Globalization.CultureInfo.InvariantCulture, out d2))
                            {
                                // Convert.ToInt32 rounds to the nearest integer, with halves going
                                // to the even value, so 2.5 gives 2 and 3.5 gives 4.
                                AdjustmentFixed = Convert.ToInt32(d2);
                            }
                            else
                            {
                                int Pos = -1;
                                AdjustmentFixed = 0;
                                Params[2] = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(Xls, (FlexCel.Core.TRichString)AdjustmentFixedText, ref Pos), Xls, DataSources, Pos, Context, Owner);
                            }
                        }
                        else AdjustmentFixed = 0;


                        ParseSizeLimits(Args, out DefaultMinSize, out DefaultMaxSize, Params, Xls, DataSources, Context, Owner);
                    }
					break;
			}
		}

        /// <summary>
        /// Reads Args[3] as the minimum and Args[4] as the maximum, both starting at 0. Text that
        /// TryParseLimit accepts is applied at once; any other text is compiled into Values[3] or
        /// Values[4] for GetSizeLimits.
        /// </summary>
        static private void ParseSizeLimits(FlexCel.Core.TRichString[] Args,
            out double MinSize, out double MaxSize, TOneCellValue[] Values,
            FlexCel.Core.ExcelFile Xls, NonceDataTable DataSources,
            BsonBinaryType Context, FlexCelReport Owner) 
        {
            MinSize = 0;
            MaxSize = 0;

            for (int i = 0; i < 2; i++)
			{
                double v;
                VectorParent Limit;
                if (!TryParseLimit(FlexCel.Core.CustomLanguage.GetSecondaries(Args[i + 3]).Trim(), out v, out Limit))
                {
                    int Pos = -1;
                    Values[i + 3] = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(Xls, Args[i + 3], ref Pos), Xls, DataSources, Pos, Context, Owner);
                }
				else
				{
                    ApplyLimit(ref MinSize, ref MaxSize, i, v, Limit);
				}
			}
        }

        /// <summary>
        /// Returns true for the StrDontShrink or StrDontGrow keyword (case ignored), for empty or
        /// null text (Size 0, Limit Rebuilder) and for a number. Only non-numeric text that is not
        /// a keyword returns false.
        /// </summary>
        static private bool TryParseLimit(string Text, out double Size, out VectorParent Limit)
		{
            Size = 0; Limit = VectorParent.Rebuilder;
		
			if (string.Equals(Text, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) Limit = VectorParent.DisposeMe;
			else if (string.Equals(Text, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) Limit = VectorParent.SpySettings;
			else if (Text != null && Text.Length > 0)
			{
				double v;
				if (FlexCel.Core.DoubleClass.TestYearChange(Text, System.Globalization.CultureInfo.InvariantCulture, out v))
				{
					Size = v;
				}
				else
				{
					return false;
				}
			}

			return true;
		}


        /// <summary>
        /// With an expression in slot 0, its value at this cell is parsed on every call, so a
        /// data-driven value can switch between show, hide, autofit and a size. Text that is none
        /// of the keywords gives AskForDuration, which the derived classes handle in their
        /// fixed-size branch.
        /// </summary>
        protected Service1 GetAction(int Row, int Col, int RowOffset, int ColOffset)
		{
			if (Params[0] != null)
			{
                DataApi Result = new DataApi();
				Params[0].ReferenceClass(Row, Col, RowOffset, ColOffset, Result);
				
				return ParseAction(FlexCel.Core.CustomLanguage.GetSecondaries(Result.Visitor));
			}

			return DefaultAction;
		}

        /// <summary>
        /// Comparison ignores case. Null or any unrecognised text maps to AskForDuration rather
        /// than raising an error.
        /// </summary>
        static private Service1 ParseAction(string Text)
        {
            if (string.Equals(Text, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) return Service1.ImageFileName;
            else if (string.Equals(Text, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) return Service1.CancelDenied;
            else if (string.Equals(Text, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase)) return Service1.OneCryptoKey;
            return Service1.AskForDuration;
        }

        /// <summary>
        /// Starts from the limits fixed at construction and overrides each one that has an
        /// expression. A null value resets that limit to 0, a keyword or number goes through
        /// ApplyLimit, and any other text raises ErrInvalidRowColParameters4.
        /// </summary>
        protected void GetSizeLimits(int Row, int Col, int RowOffset, int ColOffset, out double MinSize, out double MaxSize)
        {
            MinSize = DefaultMinSize;
            MaxSize = DefaultMaxSize;

            for (int i = 0; i < 2; i++)
            {
                if (Params[i + 3] != null)
                {
                    DataApi Result = new DataApi();
                    Params[i + 3].ReferenceClass(Row, Col, RowOffset, ColOffset, Result);

                    if (Result.Visitor == null)
                    {
                        SetLimit(0, i, ref MinSize, ref MaxSize);
                    }
                    else
                    {
                        double v;
                        VectorParent Limit;
                        if (!TryParseLimit(Result.Visitor.ToString().Trim(), out v, out Limit))
                        {
                            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters4, Result.Visitor, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
                        }

                        ApplyLimit(ref MinSize, ref MaxSize, i, v, Limit);
                    }
                }
            }
        }

        /// <summary>
        /// A keyword sets -1 whichever index is being processed, so StrDontGrow given as the
        /// minimum still sets MaxSize to -1. A number of 0, or empty text, leaves the current limit
        /// unchanged, unlike a null expression value in GetSizeLimits. Example: a minimum of "12"
        /// and a maximum of StrDontGrow give 12 and -1.
        /// </summary>
        static private void ApplyLimit(ref double MinSize, ref double MaxSize, int Index, double Size, VectorParent Limit)
        {
            switch (Limit)
            {
                case VectorParent.DisposeMe: MinSize = -1; break;
                case VectorParent.SpySettings: MaxSize = -1; break;
                default:
                    if (Size != 0) SetLimit(Size, Index, ref MinSize, ref MaxSize);
                    break;
            }
        }

        /// <summary>
        /// Index 0 is the minimum and 1 the maximum; any other index raises ErrInternal.
        /// </summary>
        static private void SetLimit(double Size, int Index, ref double MinSize, ref double MaxSize)
        {
            switch (Index)
            {
                case 0: MinSize = Size; break;
                case 1: MaxSize = Size; break;
                default: FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); break;
            }
        }

        /// <summary>
        /// A null expression value gives 0, and a non-numeric one raises
        /// ErrInvalidRowColParameters. Without an expression the constructor's FixedSize is
        /// returned, which stays 0 for show, hide and autofit.
        /// </summary>
        protected double GetFixedSize(int Row, int Col, int RowOffset, int ColOffset)
		{
			if (Params[0] != null)
			{
                DataApi Result = new DataApi();
				Params[0].ReferenceClass(Row, Col, RowOffset, ColOffset, Result);
				
                if (Result.Visitor == null) return 0;
                
                double d;
				if (FlexCel.Core.DoubleClass.TestYearChange(Result.Visitor.ToString(), System.Globalization.CultureInfo.InvariantCulture, out d))
				{
					return d;
				}
				else
				{
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters, Result.Visitor.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
				}
			}

			return FixedSize;
		}

        /// <summary>
        /// Evaluated results follow the constructor's rule: the percent is divided by 100, null or
        /// blank gives 0, and non-numeric text raises ErrInvalidRowColParameters2.
        /// </summary>
        protected double GetAdjustment(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Params[1] != null)
            {
                DataApi Result = new DataApi();
                Params[1].ReferenceClass(Row, Col, RowOffset, ColOffset, Result);
                if (Result.Visitor == null) return 0;

                string AdjustmentText = Result.Visitor.ToString().Trim();
                if (AdjustmentText != null && AdjustmentText.Length > 0)
                {
                    double d1;
                    if (FlexCel.Core.DoubleClass.TestYearChange(AdjustmentText, System.Globalization.CultureInfo.InvariantCulture, out d1))
                    {
                        return d1 / 100;
                    }
                    else
                    {
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters2, AdjustmentText);
                    }
                }
                else return 0;
            }
            return Adjustment;
        }

        /// <summary>
        /// Works like GetAdjustment, but the number is rounded to an int with Convert.ToInt32
        /// instead of being divided by 100. Bad text raises ErrInvalidRowColParameters3.
        /// </summary>
        protected int GetAdjustmentFixed(int Row, int Col, int RowOffset, int ColOffset)
        {
            if (Params[2] != null)
            {
                DataApi Result = new DataApi();
                Params[2].ReferenceClass(Row, Col, RowOffset, ColOffset, Result);
                if (Result.Visitor == null) return 0;

                string AdjustmentFixedText = Result.Visitor.ToString().Trim();
                if (AdjustmentFixedText != null && AdjustmentFixedText.Length > 0)
                {
                    double d2;
                    if (FlexCel.Core.DoubleClass.TestYearChange(AdjustmentFixedText, System.Globalization.CultureInfo.InvariantCulture, out d2))
                    {
                        return Convert.ToInt32(d2);
                    }
                    else
                    {
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRowColParameters3, AdjustmentFixedText);
                    }
                }
                else return 0;
            }
            return AdjustmentFixed;
        }

        /// <summary>
        /// Releases the compiled expressions only on an explicit dispose, after the base class has
        /// done its own cleanup.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            base.Dispose(Disposing);
            if (Disposing)
            {
                foreach (TOneCellValue t in Params)
                {
                    if (t != null) t.Dispose();
                }
            }
        }

	}
}
