/*
 * Merges a block of cells when the expression runs. The block is given either as a named range or
 * as an expression that yields a range reference. The constructor first tries the argument as a
 * name in the template file. Only if no name matches is the argument compiled into NumLoBounds,
 * which MyMethod evaluates later and resolves against the output file. Both paths share the four
 * corner fields, and the merge is shifted by the row and column offsets passed to MyMethod.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	internal class BuilderBase: FuncBuilder
	{
		private int IconRect;
		private int VariableA;
		private int CancelledLock;
		private int FeedReader;
		private TOneCellValue NumLoBounds;
		internal BuilderBase(ExcelFile StateUrl, OracleDelegate HandlePadding, UnaryPixelOp AlsoInPath, FlexCelReport TagCacheData, string IsParams, TOneCellValue Transport, string Discount)
            : base(IsParams, TValueType.MergeRange, -1)
		{
			// When a name matches, NumLoBounds stays null and the corners read from the template
			// are used as they are.
			if (InitializeAll(StateUrl, Discount)) return;

			int ObjectReceiver = -1;
			NumLoBounds = EventSpec.Polygon(EventSpec.FromRgbColor(StateUrl, new TRichString(Discount), ref ObjectReceiver), StateUrl, HandlePadding, ObjectReceiver, AlsoInPath, TagCacheData);
		}

		private bool InitializeAll(ExcelFile ProjectContent, string Member3)
		{
			// A name scoped to the active sheet is looked up first; only when none is found is the
			// lookup repeated with 0 as the last argument.
			TXlsNamedRange NamedRange = ProjectContent.GetNamedRange(Member3, -1, ProjectContent.ActiveSheet);
			if (NamedRange == null) NamedRange = ProjectContent.GetNamedRange(Member3, -1, 0);

			if (NamedRange!= null)
			{
				IconRect = NamedRange.Top;
				VariableA = NamedRange.Left;
				CancelledLock = NamedRange.Bottom;
				FeedReader = NamedRange.Right;
				return true;
			}
			return false;
		}
		protected override void MyMethod(int MaxDistance, int TypeCount, int MapFunction, int LivePreview, XmlFoldStart IsDebugEnabled)
		{
			if (NumLoBounds != null)
			{
                XmlFoldStart TempParams = new XmlFoldStart();
				// The range expression is evaluated with zero offsets in a fresh context, so its
				// text is not shifted.
				NumLoBounds.ParseBuffer(MaxDistance, TypeCount, 0, 0, TempParams);
                string NameExpr = LogEventInfo.CompareField(TempParams.AdoAdapter);
				if (IsDebugEnabled.SwitchSection != null && !InitializeAll(IsDebugEnabled.SwitchSection, NameExpr))
				{
					// Text that is not a name is split at the range separator. One part, such as
					// "B2", makes both corners that cell; two parts give the top-left and
					// bottom-right corners.
					string[] Params = NameExpr.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
					if (Params == null || (Params.Length != 2 && Params.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, NameExpr);
					TCellAddress Address = new TCellAddress(Params[0]);
					IconRect = Address.Row;
					VariableA = Address.Col;
					if (Params.Length > 1) Address = new TCellAddress(Params[1]);
					CancelledLock = Address.Row;
					FeedReader = Address.Col;
				}
			}
			if (IsDebugEnabled.SwitchSection != null)
				IsDebugEnabled.SwitchSection.MergeCells(IconRect + MapFunction, VariableA + LivePreview, CancelledLock + MapFunction, FeedReader + LivePreview);

			// The merge is done before the base evaluation.
			base.MyMethod(MaxDistance, TypeCount, MapFunction, LivePreview, IsDebugEnabled);
		}
	}
}
