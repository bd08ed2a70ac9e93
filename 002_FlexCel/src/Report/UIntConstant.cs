/*
 * Switch report function. ParseJoin takes the selector expression as the first argument, followed
 * by value/result pairs. A lone last argument serves as the default. AsNormal evaluates the
 * selector and walks the cases in order, returning the result of the first equal case or of the
 * default. ReadXmlString evaluates that result, or writes #N/A when nothing matched. Comparisons
 * use the workbook's 1904-date setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class UIntConstant : ReadIndexStats
	{
		private readonly TOneCellValue CompiledType;
		private readonly ColorBgra[] CorFunction;
		private readonly bool Lighten;

		internal UIntConstant(string Groups, TOneCellValue TrimWhiteSpace, TOneCellValue WhileToken, ColorBgra[] DisplayName, bool TypeId):
			base(Groups, TValueType.SWITCH, -1)
		{
			CompiledType = WhileToken;
			CorFunction = DisplayName;
			Lighten = TypeId;
		}

		internal static UIntConstant ParseJoin(ExcelFile StreetNumber, SetterBinder PropertyChain, int DumbName, PullOperation RouteIterator, FlexCelReport LogOutput, TOneCellValue EndExpression, TRichString Balance, TRichString ValueToCompare)
		{
			List<TRichString> l = new List<TRichString>();
			RecType.AddPutRoute(Balance, ValueToCompare, l);
			if (l.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Balance.ToString());
			// One entry per pair. With 4 arguments (selector, v1, r1, default) there are 2
			// entries. For i=0, p=1 is below 3, so the value is l[1] and the result is l[2]. For
			// i=1, p=3 is not below 3, so the entry becomes the default with result l[3]. With 3
			// arguments there is one case and no default.
			ColorBgra[] Constructor = new ColorBgra[l.Count / 2];

			for (int i = 0; i < Constructor.Length; i++)
			{
				int p = 1 + i * 2;
				if (p < l.Count - 1) //p(0) is switch name, p[last] is default result
				{
					Constructor[i].MappedStrings = l[p].ToString();
					Constructor[i].DbMutex = new DialogTrace(l[p].ToString(), StreetNumber, RouteIterator, LogOutput, PropertyChain);
					p++;
				}
				else
                    Constructor[i].MappedStrings = "(default)";

				// pos is reset for each case, because LengthIs60 advances it by ref.
				int pos = DumbName;
				Constructor[i].Invoking = RecType.GetInterceptor(RecType.LengthIs60(StreetNumber, l[p], ref pos), StreetNumber, PropertyChain, pos, RouteIterator, LogOutput);
			}

			int pos2 = DumbName;
			// The first argument is parsed last, as the selector.
			return new UIntConstant(Balance.ToString(), EndExpression, RecType.GetInterceptor(RecType.LengthIs60(StreetNumber, l[0], ref pos2), StreetNumber, PropertyChain, pos2, RouteIterator, LogOutput), Constructor, StreetNumber.OptionsDates1904);
		}

		protected override void Dispose(bool CodeString)
		{
			try
			{
				if (CodeString)
				{
					if (CompiledType != null)
						CompiledType.Dispose();

					if (CorFunction != null)
						for (int i = 0; i < CorFunction.Length; i++)
						{
							if (CorFunction[i].Invoking != null)
								CorFunction[i].Invoking.Dispose();
						}
				}
			}
			finally
			{
				base.Dispose(CodeString);
			}
		}

		protected override void ReadXmlString(int Int16Value, int MachineDomain, int IsInherited, int CurrentUserName, UpdateHelper DataViewCounts)
		{
			base.ReadXmlString(Int16Value, MachineDomain, IsInherited, CurrentUserName, DataViewCounts);
			TOneCellValue m = AsNormal(Int16Value, MachineDomain, IsInherited, CurrentUserName, DataViewCounts.WriterSource, DataViewCounts.ExtraMembers);

			// No case matched and there was no default, so the result is #N/A.
			if (m == null)
			{
				DataViewCounts.FdReservedMask = TFlxFormulaErrorValue.ErrNA;
				return;
			}

			m.AndTest(Int16Value, MachineDomain, IsInherited, CurrentUserName, DataViewCounts);
		}

		internal override TOneCellValue AsNormal(int IsModifiable, int FileSummaries, int IncludeGym, int FirstRecord, ProcessEntry32 AdjustTime, int AddDupTask)
		{
			UpdateHelper t = new UpdateHelper(AdjustTime);

			CompiledType.AndTest(IsModifiable, FileSummaries, IncludeGym, FirstRecord, t);
			// The default entry has a null DbMutex and matches unconditionally. It is last, so it
			// is reached only if no earlier case matched. With duplicate values, the first one
			// wins.
			for (int i = 0; i < CorFunction.Length; i++)
				if (CorFunction[i].DbMutex == null || StartComment(t.FdReservedMask, CorFunction[i].DbMutex.WriteHeaders(IsModifiable, FileSummaries, IncludeGym, FirstRecord, AdjustTime, AddDupTask)))
				{
					// When tracing is on, logs the selector value and the label of the chosen
					// case.
					if (AdjustTime != null) AdjustTime.Overloaded("(switch)" + FlexCel.Core.Logger.MakeResult(t.FdReservedMask) + " = " + CorFunction[i].MappedStrings, true);
					return CorFunction[i].Invoking;
				}

			return null;
		}

		private bool StartComment(object MetaReadRole, object StaticProperty)
		{
			TFlxFormulaErrorValue e2;
			// Both sides are converted with the workbook's 1904-date flag before they are
			// compared.
			int err = ConvCast.GenerateId(TExcelTypes.ConvertToAllowedObject(MetaReadRole, Lighten), TExcelTypes.ConvertToAllowedObject(StaticProperty, Lighten), out e2);
			// Any e2 other than 255 counts as no match. Otherwise only a zero result from
			// GenerateId counts as a match.
			if (e2 != (TFlxFormulaErrorValue)255) return false;
			return err == 0;
		}
	}
}
