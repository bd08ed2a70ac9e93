/*
 * Builds and evaluates a token that joins the values of one column of a resolved source into a
 * single string. RemoveNodes splits the tag text into up to four parts: the source and column, a
 * separator, and two optional filter expressions. It then resolves the source through the report's
 * SiteResource. CtorNullStore walks the source, skips passes where EqualityEnum returns true, and
 * skips values that are null or flagged by TestIsColor. It appends the remaining values with the
 * separator between them.
 */
using System;
using System.Globalization;
using System.Text;

namespace FlexCel.Report
{
	internal class Hasher: BufferPage
	{
		/// <summary>
		/// Text placed between consecutive appended values; when null, values are concatenated with
		/// nothing between them.
		/// </summary>
		private readonly string EventCreated;

		private Hasher(string MaxLevel, TOneCellValue IdHack, SeatUnassigned AllModes, int WriteCount2, HtmlElement PointerRank, HtmlElement Int32Property,
			string Supported, string RoleName, TValueType LevelOrdinal)
			: base(MaxLevel, IdHack, AllModes, WriteCount2, PointerRank, Int32Property, Supported, LevelOrdinal)
		{
			EventCreated = RoleName;
		}

		internal static Endpoint RemoveNodes(FlexCel.Core.ExcelFile FolderSize, Enable TheItems, int OnOverflow, TOneCellValue SaveAs, FlexCel.Core.TRichString OnKeyword,
			FlexCel.Core.TRichString DifferentProp, SeatUnassigned WriteCount3, FlexCelReport SourceFilePath)
		{
			// Four slots for the split parameters; later steps treat a null slot as a part the tag
			// did not give.
			var rstrSplit = new FlexCel.Core.TRichString[4];
			DefaultImpl.ReadObjectId(OnKeyword, DifferentProp, rstrSplit, true);

			string sVar1;
			string sVar2;
			FlexCel.Core.TRichString rstrCond;
			LineRange.EvalNested(rstrSplit[0], out sVar1, out sVar2, out rstrCond, rstrSplit[2]!=null);

			// With no second part the separator is a single space, so values A, B and C come out
			// as "A B C".
			var rstrSeparator = rstrSplit[1] == null ? " " : Convert.ToString((string)DefaultImpl.BuildTrie(rstrSplit[1]), CultureInfo.InvariantCulture);

			var columnFrom = SourceFilePath.SiteResource(WriteCount3, sVar1, (string)OnKeyword);
			HtmlElement whereEvalD = null;
			if (rstrSplit[2] != null && rstrSplit[2].ToString().Trim().Length > 0)
			{
				whereEvalD = new HtmlElement(rstrSplit[2].ToString(), FolderSize, columnFrom, SourceFilePath, TheItems);
			}

			HtmlElement whereEvalALT = null;
			if (rstrSplit[3] != null && rstrSplit[3].ToString().Trim().Length > 0)
			{
				whereEvalALT = new HtmlElement(rstrSplit[3].ToString(), FolderSize, columnFrom, SourceFilePath, TheItems);
			}

			// A column index is resolved from the column name only when there is no first filter
			// expression; otherwise -1 is passed on.
			int intVal = -1;
			if (whereEvalD == null)
			{
				intVal = columnFrom.ShouldBeMapped.PrintIntOctHex(sVar2);
			}


			return new Hasher(
				Convert.ToString((string)OnKeyword, CultureInfo.CurrentCulture), SaveAs,
				columnFrom, intVal, whereEvalD, whereEvalALT,
                FlexCel.Core.ReturnSym.SendPlotPoints((rstrSplit[2])),
				rstrSeparator,
				TValueType.Aggregate);
		}

		#region Overrides of BaseFormula

        protected override void CtorNullStore(int ServerUrl, int FastDecode, int FillSelection, int DebuggerCore, FieldGetter Ordinal) {
            Ordinal.Function = CurrentStatus;
            
            ExprClass exprClass= EndOfArray.ShouldBeMapped;
            exprClass.MergeImpl();
            exprClass.GetLastLine3();
            var alRet= new StringBuilder();
            bool firstTime=true;
            // MergeImpl and GetLastLine3 run once before the loop, which then repeats until
            // FromPosition returns true.
            while(!exprClass.FromPosition())
            {
                try
                {
                    // A pass left here, like one whose value is skipped below, leaves firstTime
                    // unchanged, so no separator is written for it.
                    if (EqualityEnum(exprClass, ServerUrl, FastDecode, FillSelection, DebuggerCore, Ordinal)) continue;

                    var value = OnInlineSByte(exprClass, ServerUrl, FastDecode, FillSelection, DebuggerCore, Ordinal);
                    if (FlexCel.Core.StatsStorage.TestIsColor(value) || value == null) continue;

                    // The separator goes before every value except the first one actually
                    // appended: values x and y with separator ";" give "x;y".
                    if (!firstTime)
                    {
                        if (EventCreated != null) alRet.Append(EventCreated);
                    }

                    alRet.Append(value.ToString());
                    firstTime = false;
                }
                finally
                {
                    // Being in finally, this runs on every pass, whether the pass appends a value,
                    // leaves by continue or throws.
                    exprClass.AddPropertyMap();
                }
            }
            // The result is always a string, and it is empty when nothing was appended.
            Ordinal.SatFactor=alRet.ToString();
        }
		#endregion
	}
}
