/*
 * Evaluates a logical AND over a range, over a pair of partial results or over an array. Any
 * convertible FALSE gives false, at least one TRUE and no FALSE gives true, and no logical value
 * at all gives ErrValue. The class holds no state, so a single shared instance, FindParking,
 * serves all calls.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Core
{
	/// <summary>
	/// This tool returns true if all the logical values in a range are TRUE
	/// </summary>
	internal class BooleanPattern: TRangeAggregator
	{
		private BooleanPattern()
		{
		}

		internal override object OnFailed(TFormulaCellContext TabIndex, string Association, int CompensateId, int CopyMerged, int ServerHi, int JobFiles, int TaskContentML, int DocType, TEvalState IsNative, TEvaluationId OptionalInt)
		{
			// Set once a value converts to TRUE; it stays false when nothing convertible is found.
			bool Result = false;
			GetWikiById(ref CompensateId, ref CopyMerged, ref ServerHi, ref JobFiles, ref TaskContentML, ref DocType);

			// Single-value range optimization
			if (CompensateId == CopyMerged && ServerHi == TaskContentML && JobFiles == DocType)
			{
				// When the bounds describe one cell, the converted value is returned as is,
				// without the TRUE/FALSE check the loop applies, and -1 is passed where the loop
				// passes an index.
				object Single = AddIssue(TabIndex.Workbook.Adjust(CompensateId, ServerHi, JobFiles, -1, IsNative, OptionalInt), TabIndex.Dates1904);
				return Single;
			}

			for (int Graph = CompensateId; Graph <= CopyMerged; Graph++)
			{
				int UploadImg = TabIndex.Workbook.GetRowCount(Graph);
				for (int Modules = ServerHi; Modules <= TaskContentML; Modules++)
				{
					if (Modules > UploadImg) break;
					if (IsNative.Markers && TabIndex.Workbook.GetRowHidden(Graph, Modules)) continue; //If it's hidden, we won't compute it.
					int RssAggregator = TabIndex.Workbook.ColToIndex(Graph, Modules, DocType);
					if (RssAggregator == 0) continue;
					for (int Controllers = RssAggregator; Controllers > 0; Controllers--)
					{
						int UpgradeColumns = TabIndex.Workbook.ColFromIndex(Graph, Modules, Controllers);
						if (UpgradeColumns > DocType) continue;
						if (UpgradeColumns == 0) continue;
						if (UpgradeColumns < JobFiles) break;
						object Secure = AddIssue(TabIndex.Workbook.Adjust(Graph, Modules, UpgradeColumns, Controllers, IsNative, OptionalInt), TabIndex.Dates1904);
						if (Secure is TFlxFormulaErrorValue)
						{
							if (!IsNative.CurrentMembers) return Secure;
							continue;
						}
						// With StateDef set, the first non-error value reached makes the result
						// ErrNA.
						if (IsNative.StateDef) return TFlxFormulaErrorValue.ErrNA;
						bool Value;
						// Values that UpdateSeats cannot read as logical are skipped. Example:
						// TRUE, text, TRUE gives true, while a single FALSE anywhere returns false
						// at once.
						if (!TParsedToken.UpdateSeats(Secure, out Value)) continue;
						if (!Value) return false;
						Result = true;
					}
				}
			}
			if (Result) return true;

			return TFlxFormulaErrorValue.ErrValue;
		}

		internal override object CopyDatabase(object IListProperty, object HasBeenStopped, bool EnableSsl)
		{
			if (IListProperty is TFlxFormulaErrorValue) return IListProperty;
			if (HasBeenStopped is TFlxFormulaErrorValue) return HasBeenStopped;

			bool A = false;
			// A null side returns the other side unchanged, before that side is converted.
			// Otherwise both are converted and ANDed, and a side that cannot be converted yields
			// ErrValue.
			if (IListProperty == null) return HasBeenStopped;
			if (!TParsedToken.UpdateSeats(IListProperty, out A)) return TFlxFormulaErrorValue.ErrValue;
			bool B = false;
			if (HasBeenStopped == null) return IListProperty;
			if (!TParsedToken.UpdateSeats(HasBeenStopped, out B)) return TFlxFormulaErrorValue.ErrValue;
			return A && B;
		}

		internal override object Test1747Case2(object[,] NestedStruct)
		{
			bool Foo = false;
			for (int NoCase = 0; NoCase < NestedStruct.GetLength(0); NoCase++)
			{
				for (int Sets = 0; Sets < NestedStruct.GetLength(1); Sets++)
				{
					object Secure = NestedStruct[NoCase, Sets];
					// Only bool entries count; errors and other types in the array are ignored.
					if (!(Secure is bool)) continue;
					if (!(bool)Secure)
					{
						return false;
					}
					else
					{
						Foo = true;
					}
				}
			}

			if (Foo) return true;

			return TFlxFormulaErrorValue.ErrValue;
		}

		internal static readonly BooleanPattern FindParking = new BooleanPattern();

	}
}
