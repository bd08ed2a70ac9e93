/*
 * Evaluates a text expression and can feed its result back as a new expression a given number of
 * times, storing the final value in the result node. Parse accepts one or two arguments: the
 * expression and an optional count. It records a nesting level one deeper than the current one,
 * and evaluation checks that level against the report's recursion limit.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class AnyEnumerable: NodeList
	{
		private readonly NamespaceEntry any;
		private readonly NamespaceEntry check;
		[Borrower]
		private readonly ExcelFile xls;
		[Borrower]
		private readonly CorpubPublish uid;
		[Borrower]
		private readonly FlexCelReport report;
		private readonly int lvl;

        internal AnyEnumerable(string value, TOneCellValue column, NamespaceEntry valExpression, NamespaceEntry countExpression, ExcelFile xls, CorpubPublish format, FlexCelReport report, int level)
            : base(value, TValueType.Evaluate, -1)
		{
			this.any = valExpression;
			this.check = countExpression;
			this.xls = xls;
			this.uid = format;
			this.report = report;
			this.lvl = level;
		}

		internal static AnyEnumerable Parse(string value, TRichString modifiers, TOneCellValue column, ExcelFile xls, CorpubPublish format, FlexCelReport report, RegExNode exNode)
		{
			List<TRichString> o= new List<TRichString>();
			MvxAppStart.MakeLevelsAuto((TRichString)value, modifiers, o);

			// Exactly one or two arguments are accepted; anything else throws.
			if (o.Count < 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, value);
			}
			else if (o.Count > 2)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, value);
			}

			NamespaceEntry count = null;
			if (o.Count > 1)
			{
#pragma warning disable 0618
                count = new NamespaceEntry(o[1].ToString(), xls, format, report, exNode);
			}
		    NamespaceEntry a = new NamespaceEntry(o[0].ToString(), xls, format, report, exNode);
#pragma warning restore 0618
			// This level is compared with ExpressionRecursionLimit at evaluation time, which stops
			// evaluate tags nested too deeply.
			return new AnyEnumerable(value, column, a, count, xls, format, report, exNode.Reserved3 + 1);
		}

		protected override void MarkAsChanged(int rowCellValue, int i, int cell, int match, IndexedNode rCell)
		{
			int occurrences = 1;
			if (check != null)
			{
			    Object oRes = check.OnQueryCursor(rowCellValue, i, cell, match, rCell.SchemeField, rCell.GreenLevels);					
				// The count must evaluate to a number. It is truncated to an int and must lie
				// between 0 and 20.
				if (!(oRes is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", Anchor.LoadLayout(oRes));
				occurrences = (int)(double)oRes;
				if (occurrences < 0 || occurrences > 20) FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "loop-count", occurrences, 0, 20);
			}

			if (lvl > report.ExpressionRecursionLimit)
				FlxMessages.ThrowException(FlxErr.ErrCircularReference, "<#evaluate>");

			// The loop runs count - 1 times, and each pass turns the previous result's text into a
			// new expression. For a count of 3, two new expressions are built and the third
			// evaluation is stored. Counts of 0 and 1 both evaluate the original expression once.
			RegExNode exNode = new RegExNode(lvl, null);
			NamespaceEntry result = any;
			for(int n=0; n < occurrences - 1; n++)
			{
                result = new NamespaceEntry(Anchor.LoadLayout(result.OnQueryCursor(rowCellValue, i, cell, match, rCell.SchemeField, rCell.GreenLevels)), xls, uid, report, exNode);
			}

		    rCell.HTTOPRIGHT = result.OnQueryCursor(rowCellValue, i, cell, match, rCell.SchemeField, rCell.GreenLevels);
		    rCell.FindDuration = MultiPolygon;
		}

		/// <summary>
		/// Delegates to the main expression.
		/// </summary>
		internal override TOneCellValue JValueAddition()
		{
            return any.AsyncGet();
		}
	}
}
