/*
 * Parses the include tag, gets the included data through the report's OnGetInclude event or a
 * fallback loader, and packs it into a UniquePolicy owned by the new instance. AsyncTerminate also
 * checks the static/dynamic and row/column-copy options. When a cell is written, WriteCommit lets
 * the base write run first. Then, if the target has a File1, it passes it a QueryBuilder carrying
 * that policy and the copy flags. Dispose releases the policy.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class FlushTimeMeter: PdbSource
	{
        internal UniquePolicy MaxAge; //not read only, to allow disposing of it.
        /// <summary>
        /// Copy-rows flag, true for both the rows-only and the rows-and-columns option; ClaimedXri
        /// is the matching columns flag.
        /// </summary>
        bool StartTimeOfDay;
        bool ClaimedXri;

		internal FlushTimeMeter(string Jobdatamap, TOneCellValue Quotes, UniquePolicy SubString, bool PostField, bool IsNestedFamily):
        base(Jobdatamap, TValueType.Include, -1)
		{
			MaxAge = SubString;
            StartTimeOfDay = PostField;
            ClaimedXri = IsNestedFamily;
		}

        internal static FlushTimeMeter AsyncTerminate(ExcelFile Centimeters, RequestTrace Relation, StubBehavior AdapterType, FlexCelReport IsStartTag, TOneCellValue FidOrder,
            TRichString IsFamily, TRichString RetryText)
        {
            // Five parameter slots; the first three are mandatory, while slots 3 and 4 may stay
            // null.
            TRichString[] Cond = new TRichString[5];
            InsertedNode.GetObject(IsFamily, RetryText, Cond, true);

            for (int i = 0; i < 3; i++)
            {
                if (Cond[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]");
                TOneCellValue exp = InsertedNode.HasCondition(Cond[i].ToString(), Centimeters, Relation, -1, AdapterType, IsStartTag);

                // A mandatory parameter that evaluates as an expression has its literal text
                // replaced by the value, formatted with the current culture.
                if (exp != null)
                {
                    ByteConstant bc = new ByteConstant();
                    exp.PopLast(0, 0, 0, 0, bc);
                    if (bc != null)
                    {
                        Cond[i] = new TRichString(Convert.ToString(bc.StartValue, System.Globalization.CultureInfo.CurrentCulture));
                    }
                }
            }

            GetIncludeEventArgs e = new GetIncludeEventArgs(Centimeters, Cond[0].ToString(), null);
            IsStartTag.OnGetInclude(e);
            // Data supplied by a handler wins and clears the file name; otherwise GetCaptureNode
            // obtains the data from the event args.
            if (e.IncludeData == null)
            {
                e.IncludeData = UniquePolicy.GetCaptureNode(e, Centimeters);
            }
            else
            {
                e.FileName = string.Empty;
            }

            string StaticStr = Cond[3] == null ? string.Empty : Cond[3].ToString(System.Globalization.CultureInfo.InvariantCulture);
            bool StaticStrCorrect = string.Equals(StaticStr, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
            // An empty option counts as dynamic, so only a non-empty value that matches neither
            // keyword throws.
            bool DynamicStrCorrect = StaticStr.Length == 0 || string.Equals(StaticStr, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);

            if (!StaticStrCorrect && !DynamicStrCorrect)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, StaticStr, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);
            }

            string RowColParam = Cond[4] == null ? string.Empty : Cond[4].ToString(System.Globalization.CultureInfo.InvariantCulture);

            bool CopyRowsParam = string.Equals(RowColParam, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
            bool CopyColsParam = string.Equals(RowColParam, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
            // The rows-and-columns option sets both flags below, giving true, true; an empty
            // option gives false, false.
            bool CopyBothParam = string.Equals(RowColParam, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);

            if (RowColParam.Length > 0 && !CopyRowsParam && !CopyColsParam && !CopyBothParam)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, RowColParam, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);
            }

            return new FlushTimeMeter(IsFamily.ToString(), FidOrder, 
                new UniquePolicy(e.IncludeData, Cond[1].ToString(), InsertedNode.IsNullableInt(Cond[2].ToString(), IsFamily.ToString()), AdapterType, RetryText.ToString(), IsStartTag.Favorited + 1, IsStartTag.ThenHasSingle(), e.FileName, StaticStrCorrect, IsStartTag), 
                CopyRowsParam || CopyBothParam, CopyColsParam || CopyBothParam);
        }

		/// <summary>
		/// The owned policy is disposed only on explicit disposal and then nulled, so a second call
		/// skips it; the base dispose runs even if this throws.
		/// </summary>
		protected override void Dispose(bool TypeOfParsing)
		{
			try
			{
				if (TypeOfParsing)
				{
					if (MaxAge != null)	MaxAge.Dispose();
					MaxAge = null;
				}
			}
			finally
			{
				base.Dispose(TypeOfParsing);
			}
		}

        protected override void WriteCommit(int IsUnreachable, int TimeMinutes, int CustomProperty, int JobHasFired, ByteConstant Managed)
        {
            base.WriteCommit(IsUnreachable, TimeMinutes, CustomProperty, JobHasFired, Managed);
            // Runs only after the base write, and passes the first two positions one higher than
            // received.
            if (Managed.File1 != null)
            {
                Managed.File1.TryParse(new QueryBuilder(MaxAge, IsUnreachable + 1, TimeMinutes + 1, StartTimeOfDay, ClaimedXri));
            }
        }

	}
}
