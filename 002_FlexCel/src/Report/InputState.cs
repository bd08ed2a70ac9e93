/*
 * Parses and evaluates the arguments shared by tags that show, hide, autofit or size a column. The
 * constructor turns the first argument into a mode, keeps later arguments that are constants in
 * fields, and stores an evaluator in columns for each argument that is an expression. Subclasses
 * call GetMantissa for the mode and ExceptWith, SignatureTest, Test2x3 and CtorNullSigner for the
 * values. Each of these falls back to the constant from the constructor when its slot has no
 * evaluator.
 */
using System;
using System.Runtime.CompilerServices;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// Base for processors that set column sizes, visibility and autofit.
	/// </summary>
	internal abstract class InputState : IntegralSet
	{
		private readonly double columnWidth;
		private readonly double autofitAdjustment;
		private readonly int autofitAdjustmentFixed;
		private readonly double autofitMinSize;
		private readonly double autofitMaxSize;
		private readonly StageEntry mode;
		/// <summary>
		/// Slot 0 holds the mode or width expression, slot 1 the autofit percentage, slot 2 the
		/// fixed adjustment, slots 3 and 4 the minimum and maximum size; a null slot means the
		/// matching constant field is used.
		/// </summary>
		private readonly TOneCellValue[] columns = new TOneCellValue[5];
		/// <summary>
		/// Merged bounds of the tag cell, filled by a subclass on first autofit use and reused for
		/// every later write on this instance.
		/// </summary>
		protected TXlsCellRange LogicalAnd = null; //to save time so is calculated only once.

		/// <summary>
		/// The autofit path and the expression-width path read args up to index 4. The show and
		/// hide modes have no case below, so their other arguments are never read.
		/// </summary>
		internal InputState(string tag, TOneCellValue parentProcessor, TValueType rt, TRichString[] args, ExcelFile workbook, DoublePoint cellRangeTopLeft, Subscribe callback, FlexCelReport report)
			: base(tag, rt, -1)
		{
			string column0 = InPlaceControl.TestPlugins(args[0]).Trim();
			mode = Parse(column0);
			switch (mode)
			{
    		    case StageEntry.NavigateTo://Autofit
					{
						string column1 = InPlaceControl.TestPlugins(args[1]).Trim();
						if (column1 != null && column1.Length > 0)
						{
							double start;
							if (FlexCel.Core.OAuthStrings.Optionals(column1, CultureInfo.InvariantCulture, out start))
							{
								// A percentage becomes a factor: 110 gives 1.1.
								autofitAdjustment = start/100.0;
							}
							else
							{
								autofitAdjustment = 0;
								int column = -1;
								// Non-numeric text is kept as an expression that SignatureTest
								// evaluates on each write, while the constant stays 0.
								columns[1] = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(workbook, column1, ref column), workbook, cellRangeTopLeft, column, callback, report);
							}
						}
						else
						{
							autofitAdjustment = 0;
						}

						string colSpan = InPlaceControl.TestPlugins(args[2]).Trim(); 
						{
							if (colSpan != null && colSpan.Length > 0)
							{
								double start;
								if (FlexCel.Core.OAuthStrings.Optionals(colSpan, CultureInfo.InvariantCulture, out start))
								{
									// Convert.ToInt32 rounds to the nearest integer with halves
									// going to even, so 2.5 gives 2.
									autofitAdjustmentFixed = Convert.ToInt32(start);
								}
								else
								{
									int column = -1;
									autofitAdjustmentFixed = 0;
									columns[2] = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(workbook, colSpan, ref column), workbook, cellRangeTopLeft, column, callback, report);
								}
							}
							else
							{
								autofitAdjustmentFixed = 0;
							}
						}

						ParseSizeLimits(args, out autofitMinSize, out autofitMaxSize, columns, workbook, cellRangeTopLeft, callback, report);
						break;	
					}
				case StageEntry.EnvVariable: //column width
					double cw;
					if (FlexCel.Core.OAuthStrings.Optionals(column0, CultureInfo.InvariantCulture, out cw))
					{
						columnWidth = cw;
					}
					else
					{
						if (args[0] == null)
						{
							FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
						}
						//only columns[i] non null will be assigned
						for (int i = 0; i < columns.Length; i++)
						{
							int column = -1;
							if (args[i] != null) columns[i] = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(workbook, args[i].ToString().Trim(), ref column), workbook, cellRangeTopLeft, column, callback, report);
						}
					}
					break;
					
			}
		}

		/// <summary>
		/// Handles args 3 and 4, the minimum and maximum size. Keywords and numbers are applied at
		/// once through ApplySizeLimit; any other text becomes an evaluator in slot 3 or 4.
		/// </summary>
		private static void ParseSizeLimits(TRichString[] args, out double minSize, out double maxSize, TOneCellValue[] columns, ExcelFile workbook, DoublePoint cellRangeTopLeft, Subscribe callback, FlexCelReport report)
		{
			minSize = 0;
			maxSize = 0;
			for (int i = 0; i < 2; i++)
            {
                string column = InPlaceControl.TestPlugins(args[3 + i]).Trim();
                double start;
                FooViewModel value;

                if (!TryParseSizeLimit(column, out start, out value))
    				{
    					int parentColumn = -1;
    					columns[3 + i] = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(workbook, args[3 + i], ref parentColumn), workbook, cellRangeTopLeft, parentColumn, callback, report);
    				}
    				else
    				{
    					ApplySizeLimit(ref minSize, ref maxSize, i, start, value);
    				}
			}
		}

		/// <summary>
		/// Returns false only for non-empty text that is neither keyword nor number. Null or empty
		/// text succeeds with size 0 and CartIdPrompt, which ApplySizeLimit treats as leaving the
		/// limit unchanged.
		/// </summary>
		private static bool TryParseSizeLimit(string text, out double size, out FooViewModel value)
		{
			size = 0;
			value = FooViewModel.CartIdPrompt;
			if (string.Equals(text, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) value = FooViewModel.ForceLogLevel; 
			else if (string.Equals(text, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) value = FooViewModel.AccountNumber;
			else if (text != null && text.Length > 0) 
			{
				double parsedSize;
				if (FlexCel.Core.OAuthStrings.Optionals(text, CultureInfo.InvariantCulture, out parsedSize))
				{
					size = parsedSize;
				}
				else return false;
			}
			return true;
		}

		/// <summary>
		/// Mode for this write: re-parsed from the slot-0 result when it is an expression,
		/// otherwise the mode fixed by the constructor.
		/// </summary>
		protected StageEntry GetMantissa(int value, int parentSchema, int row, int col)
		{
			if (columns[0] != null)
			{
				GoogleConsumer writerField = new GoogleConsumer();
				columns[0].Exactly(value, parentSchema, row, col, writerField);
				return Parse(InPlaceControl.TestPlugins(writerField.CalendarCache));
			}
			return mode;
		}

		/// <summary>
		/// Case-insensitive match against the three keywords. Anything else, including a numeric
		/// width, gives EnvVariable, which is treated as a width.
		/// </summary>
		private static StageEntry Parse(string column0)
    	{
			if (string.Equals(column0,ReportTag.StrShow, StringComparison.OrdinalIgnoreCase))
			{
			    return StageEntry.Required1;
			}
			else if (string.Equals(column0,ReportTag.StrHide, StringComparison.OrdinalIgnoreCase))
			{
			    return StageEntry.CompileTasks;
			}
			else if (string.Equals(column0, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase))
			{
			    return StageEntry.NavigateTo;
			}
			return StageEntry.EnvVariable;
    	}
    
    	/// <summary>
    	/// Starts from the constant limits and replaces only those whose slot holds an expression.
    	/// A null result resets that limit to 0, and unparseable text raises
    	/// ErrInvalidRowColParameters4.
    	/// </summary>
    	protected void CtorNullSigner(int index, int parentSchema, int row, int col, out double minSize, out double maxSize)
		{
			minSize = autofitMinSize;
			maxSize = autofitMaxSize;
			for (int i = 0; i < 2; i++)
			{
				if (columns[3 + i] != null)
				{
					GoogleConsumer writerField = new GoogleConsumer();
					columns[3 + i].Exactly(index, parentSchema, row, col, writerField);
					if (writerField.CalendarCache == null) SetSizeLimit(0, i, ref minSize, ref maxSize);
					else
					{
						double start;
						FooViewModel value;

						if (!TryParseSizeLimit(writerField.CalendarCache.ToString().Trim(), out start, out value))
						{
							FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, writerField.CalendarCache, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
						}

						ApplySizeLimit(ref minSize, ref maxSize, i, start, value);
					}
				}
			}
		}

		/// <summary>
		/// The don't-shrink keyword sets minSize to -1 and the don't-grow keyword sets maxSize to
		/// -1, whichever argument held them. A number overwrites the limit chosen by i only when
		/// non-zero, so 0 keeps the earlier value.
		/// </summary>
		private static void ApplySizeLimit(ref double minSize, ref double maxSize, int i, double start, FooViewModel value)
		{
			switch (value)
			{
				case FooViewModel.ForceLogLevel:
					minSize = -1;
					break;
				case FooViewModel.AccountNumber:
					maxSize = -1;
					break;
				default:
					if (start != 0) SetSizeLimit(start, i, ref minSize, ref maxSize);
					break;
			}
		}

	    /// <summary>
	    /// i is 0 for the minimum and 1 for the maximum; any other index is an internal error.
	    /// </summary>
	    private static void SetSizeLimit(double start, int i, ref double minSize, ref double maxSize)
	    {
	        switch (i)
			{
				case 0:
					minSize = start;
					break;
				case 1:
					maxSize = start;
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
	    }

	    /// <summary>
	    /// Width for this write: the numeric slot-0 result, 0 when it yields null, or the constant
	    /// width when there is no expression. Non-numeric text raises ErrInvalidRowColParameters.
	    /// </summary>
	    protected double ExceptWith(int value, int parentSchema, int row, int col)
		{
 			if (columns[0] != null)
			{
				GoogleConsumer writerField = new GoogleConsumer();
				columns[0].Exactly(value, parentSchema, row, col, writerField);
    			if (writerField.CalendarCache == null) return 0;

                double column;
				    if (FlexCel.Core.OAuthStrings.Optionals(writerField.CalendarCache.ToString(), CultureInfo.InvariantCulture, out column))
				    {
				        return column;
				    }
    				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, writerField.CalendarCache.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
			}
			return columnWidth;
		}
		
    	/// <summary>
    	/// Same pattern for the autofit percentage: null or blank results give 0, numbers are
    	/// divided by 100 so 125 gives 1.25, and other text raises ErrInvalidRowColParameters2.
    	/// </summary>
    	protected double SignatureTest(int value, int parentSchema, int row, int col)
		{
 			if (columns[1] != null)
			{
				GoogleConsumer writerField = new GoogleConsumer();
				columns[1].Exactly(value, parentSchema, row, col, writerField);
    			if (writerField.CalendarCache == null) return 0;
    			string text = writerField.CalendarCache.ToString().Trim();
    			if (text != null && text.Length > 0) 
    			{
    				double start;
    				if (FlexCel.Core.OAuthStrings.Optionals(text, CultureInfo.InvariantCulture, out start))
    				{
    					return start / 100.0;
    				}
    				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, text);
    			}
    			else return 0;
			}
			return autofitAdjustment;
		}

    	/// <summary>
    	/// Fixed autofit adjustment: null or blank results give 0, numbers are rounded to an int,
    	/// and other text raises ErrInvalidRowColParameters3.
    	/// </summary>
    	protected int Test2x3(int value, int parentSchema, int row, int col)
		{
 			if (columns[2] != null)
			{
				GoogleConsumer writerField = new GoogleConsumer();
				columns[2].Exactly(value, parentSchema, row, col, writerField);
    			if (writerField.CalendarCache == null) return 0;
    			string text = writerField.CalendarCache.ToString().Trim();
    			if (text != null && text.Length > 0)
    			{
    				double start;
    				if (FlexCel.Core.OAuthStrings.Optionals(text, CultureInfo.InvariantCulture, out start))
				{
					return Convert.ToInt32(start);
				}
				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, text);
    			}
    			else return 0;
			}
			return autofitAdjustmentFixed;
		}

    	#region IDisposable Members

    	protected override void Dispose(bool disposing)
    	{
    		base.Dispose(disposing);
    		if (disposing)
    		{
			    // Each evaluator in columns is owned by this instance and disposed here.
			    foreach (TOneCellValue p in columns)
			    {
    				if (p != null) p.Dispose();
			    }
    		}
    	}
    	#endregion
    }
}
