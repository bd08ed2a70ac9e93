/*
 * Parses an image-size tag's parameters into a point, a maximum and an enabled flag. When the
 * report writes the value, they go to the execution state, with the point evaluated first if it
 * was given as an expression.
 */
namespace FlexCel.Report
{
	using System;
	using System.Globalization;

	using FlexCel.Core;


	internal class BulkReadResult : ResolveOptions
	{
		internal AtomicInteger StateExecuting;

		readonly TOneCellValue pointValue;

		private BulkReadResult(string name, TOneCellValue hAlign, double point, double maximum, bool enabled, TOneCellValue scriptDirection)
			: base(name, TValueType.ImgSize, -1)
		{
			StateExecuting = new AtomicInteger(point, maximum, enabled);
			pointValue = scriptDirection;
		}

		internal static BulkReadResult NextStage(ExcelFile xls, CInt32Id sf, Sprite t, FlexCelReport flexCelReport, TOneCellValue cell, TRichString leftParam, TRichString rtcs)
		{
			bool enabled = false;
			TOneCellValue scriptDirection = null;
			double point = 0;
			double maximum = 0;

			// Blank or missing parameters mean enabled, with a zero point and a zero maximum.
			if (rtcs == null || rtcs.ToString().Trim().Length == 0)
			{
				enabled = true;
			}
			else
			{
				TRichString[] rtcsValues = new TRichString[2];
				TextboxHelper.AmIHealthyFork(leftParam, rtcs, rtcsValues);

				int intValue;
				// A plain integer becomes the point directly; anything else is compiled into a
				// cell value that is evaluated at output time.
				if (SearchMode.AddToBounds(rtcsValues[0].ToString(), out intValue)) 
				{
					point = intValue;
				}
				else
				{
					int ch = -1;
					scriptDirection = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(xls, rtcsValues[0], ref ch), xls, sf, ch, t, flexCelReport);
				}

				// The maximum is parsed with the invariant culture; text that is not a number
				// throws.
				maximum = Convert.ToDouble(rtcsValues[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new BulkReadResult(leftParam.ToString(), cell, point, maximum, enabled, scriptDirection);
		}

		protected override void DumpOptions(int left, int top, int right, int bottom, ExecutionState ExecutionState)
		{
			// An expression point is evaluated over the target range, and its result, converted
			// with the current culture, replaces the stored point; AtomicInteger turns a negative
			// point into 0.
			if (pointValue != null)
			{
				ExecutionState res = new ExecutionState();
				pointValue.SaveSettings(left, top, right, bottom, res);
				ExecutionState.WriteHandlers = new AtomicInteger(Convert.ToInt32(res.OnesComplement, CultureInfo.CurrentCulture), StateExecuting.Expand, StateExecuting.MemberCache);
			}
			else ExecutionState.WriteHandlers = StateExecuting;

			base.DumpOptions(left, top, right, bottom, ExecutionState);
		}
	}
}
