/*
 * Image-size tag. SetMaxSize reads an optional second argument made of a size part and a numeric
 * offset. The size part is either a literal integer or an expression compiled into a cell value. A
 * blank argument sets only the flag. AfterScenario hands the stored settings to the result,
 * re-evaluating the expression first when there is one.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Resize an image.
	/// </summary>
	internal class MagicProperty: DateFormat
	{
		/// <summary>
		/// Settings built at parse time. When no expression is stored, they are used as is.
		/// </summary>
		internal TheLoadMethod EnumMember;
		private TOneCellValue Iso8601Format;

		private MagicProperty(string Northing, TOneCellValue Headers, double ScheduledItems, double SourceId, bool NewRangeStart, TOneCellValue DbBinaryType):
            base(Northing, TValueType.ImgSize, -1)
		{
			EnumMember = new TheLoadMethod(ScheduledItems, SourceId, NewRangeStart);
			Iso8601Format = DbBinaryType;
		}

		internal static MagicProperty SetMaxSize(ExcelFile ActiveWorkbook, AzureADGraph Tags, NameVariables DGroup, FlexCelReport PasteWorkbook, TOneCellValue DirectOut, TRichString Cols, TRichString V)
		{
			bool NewRangeStart = false;

			TOneCellValue Filter = null;
			double RowNo = 0;
			double Offset = 0;

			// In the blank case, both numbers stay 0 and no expression is compiled.
			if (V == null || V.ToString().Trim().Length == 0)
			{
				NewRangeStart = true;
			}
			else
			{
				TRichString[] ScopedDbPattern = new TRichString[2];
				ObjectDef.SetRefValue(Cols, V, ScopedDbPattern);
				
				int RowIndex;
				// A literal integer is stored directly. Anything else is compiled, and later
				// evaluated separately on each call.
				if (LookupGroup.CheckModifiers(ScopedDbPattern[0].ToString(), out RowIndex))
					RowNo = RowIndex;
				else
				{
					int RelativeIndex = -1;
					Filter = ObjectDef.GetAdapters(ObjectDef.IsInterface(ActiveWorkbook, ScopedDbPattern[0], ref RelativeIndex), ActiveWorkbook, Tags, RelativeIndex, DGroup, PasteWorkbook);
				}

				// The offset uses the invariant culture, so the decimal separator does not depend on
				// the machine's locale.
				Offset = Convert.ToDouble(ScopedDbPattern[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
			}

			return new MagicProperty(Cols.ToString(), DirectOut, RowNo, Offset, NewRangeStart, Filter);
		}

		protected override void AfterScenario(int IsUnique, int ContinueKind, int HResult, int LineEnding, CanAssignArray TreeBin)
		{
			// The expression is evaluated into a scratch holder, and its value is converted with
			// the current culture. It replaces only the first setting, while the other two are
			// copied from EnumMember.
			if (Iso8601Format != null)
			{
				CanAssignArray TheResolver = new CanAssignArray();
				Iso8601Format.Comeback(IsUnique, ContinueKind, HResult, LineEnding, TheResolver);
                TreeBin.KnownTypes = new TheLoadMethod(Convert.ToInt32(TheResolver.DeftypeSym, System.Globalization.CultureInfo.CurrentCulture), EnumMember.NuSpec, EnumMember.MySyntaxErrors);
			}
			else
				TreeBin.KnownTypes = EnumMember;

			base.AfterScenario(IsUnique, ContinueKind, HResult, LineEnding, TreeBin);
		}
	}
}
