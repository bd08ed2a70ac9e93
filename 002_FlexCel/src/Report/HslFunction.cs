/*
 * Builds an array-valued node: the tag's argument text is split into parts, each part is parsed
 * into its own expression, and evaluation returns an object array holding one result per part, in
 * order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Data.Common;

namespace FlexCel.Report
{
	internal class HslFunction: ThemeManager
	{
        internal TOneCellValue[] BoolObj;

        internal HslFunction(string HasBody, TOneCellValue  bstr, TOneCellValue[] showLogo) : base(HasBody, TValueType.Array, -1)
		{
			BoolObj = showLogo;
		}
        internal static HslFunction ColumnCount(ExcelFile ZAppNames, MisfireHandler InitappWithCaption, MsfDirectory FactsApplyCache, FlexCelReport mCellWordWrap, TOneCellValue model, TRichString mErr, TRichString inheritCounter)
		{
			List<TRichString> li = new List<TRichString>();
			int actSh = -1;
			ErrorDialog.TestAverage(mErr, inheritCounter, li);

			TOneCellValue[] expressions = new TOneCellValue[li.Count];
			for (int i = 0; i < expressions.Length; i++)
			{
                // actSh is passed by reference and never reset, so a sheet resolved while parsing
                // one part stays in effect for the parts after it.
                expressions[i] = ErrorDialog.FindTypeOrNull(ErrorDialog.LogicalAndTest(ZAppNames, li[i], ref actSh), ZAppNames, InitappWithCaption, actSh, FactsApplyCache, mCellWordWrap);
			}
			return new HslFunction(mErr.ToString(), model, expressions);
		}

        protected override void FindPreferred(int appDomainConstructionMask, int ColCount, int nSID1, int mColKey2, ReaderStrategy mDColKey2)
		{
            object[] res = new object[BoolObj.Length];
			ReaderStrategy pp = new ReaderStrategy();
			for (int i = 0; i < res.Length; i++)
			{
                // One ReaderStrategy is reused for every element; HideWidget runs before each
                // evaluation and the caller's Tooltip is copied in again.
                pp.HideWidget();
                pp.Tooltip = mDColKey2.Tooltip;
                BoolObj[i].TestFindModulo(appDomainConstructionMask, ColCount, nSID1, mColKey2, pp);
                res[i] = pp.ExternalHttp;
			}
            mDColKey2.ExternalHttp = res;
            mDColKey2.LeaveImport = ORDERBY;
        }

	}
}
