/*
 * Sums each numeric value's deviation from a fixed mean raised to a fixed integer power, and
 * returns that total with the count of contributing values. OnFailed scans a range without any
 * stored-result lookup. CopyDatabase merges two partial results through TValueAndCount, passing
 * the mean and the power, while Test1747Case2 handles an array and IsBetween adds one value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Core
{
	/// <summary>
	/// This tool is used to calculate the sum of the deviations of a range from a
	/// given mean, raised to a given power.
	/// </summary>
	internal class SpritedCss: TRangeAggregator
	{
		/// <summary>
		/// Mean the deviations are taken from.
		/// </summary>
		private readonly double ILVariable;
		/// <summary>
		/// When true, logical cells count with the value UpdateQuery returns and text cells count
		/// as 0.
		/// </summary>
		private readonly bool ActiveLocation;
		/// <summary>
		/// Exponent applied to each deviation. Because it is a whole number, Math.Pow keeps the
		/// sign of negative deviations for odd powers.
		/// </summary>
		private readonly int ColumnPriority;

		internal SpritedCss(double IsDesktopWin32, bool TextViewState, int DarkColor)
		{
			ILVariable = IsDesktopWin32;
			ActiveLocation = TextViewState;
			ColumnPriority = DarkColor;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		internal override object OnFailed(TFormulaCellContext Int32Property, string VenuePage, int SomeProp, int UseInlinePath, int FauxResultPath, int SelectedIndex, int OptionIndex, int Required, TEvalState CompileUnits, TEvaluationId RotateCW)
		{
			// GetWikiById may adjust the six bounds through ref before the loops use them.
			GetWikiById(ref SomeProp, ref UseInlinePath, ref FauxResultPath, ref SelectedIndex, ref OptionIndex, ref Required);
			double SD = 0;
			long Count = 0;

			for (int Graph = SomeProp; Graph <= UseInlinePath; Graph++)
			{
				int UploadImg = Int32Property.Workbook.GetRowCount(Graph);
				for (int Modules = FauxResultPath; Modules <= OptionIndex; Modules++)
				{
					if (Modules > UploadImg) break;
					if (CompileUnits.Markers && Int32Property.Workbook.GetRowHidden(Graph, Modules)) continue; //If it's hidden, we won't compute it.
					int RssAggregator = Int32Property.Workbook.ColToIndex(Graph, Modules, Required);
					if (RssAggregator == 0) continue;
					for (int Controllers = RssAggregator; Controllers > 0; Controllers--)
					{
						int UpgradeColumns = Int32Property.Workbook.ColFromIndex(Graph, Modules, Controllers);
						if (UpgradeColumns > Required) continue;
						if (UpgradeColumns == 0) continue;
						if (UpgradeColumns < SelectedIndex) break;
						TCellType MoveCoordinates;
						TFlxFormulaErrorValue HtmlSave;
						double Sewers = Int32Property.Workbook.UpdateQuery(Graph, Modules, UpgradeColumns, Controllers, CompileUnits, RotateCW, out MoveCoordinates, out HtmlSave);

						// Any value other than the 255 marker is an error: it is skipped under
						// CurrentMembers and returned otherwise.
						if (HtmlSave != (TFlxFormulaErrorValue)255)
						{
							if (!CompileUnits.CurrentMembers) return HtmlSave;
							continue;
						}

						if (ActiveLocation)
						{
							if (MoveCoordinates == TCellType.Bool) MoveCoordinates = TCellType.Number;
							if (MoveCoordinates == TCellType.String) {Sewers = 0; MoveCoordinates = TCellType.Number;}
						}

						if (MoveCoordinates != TCellType.Number) continue;

						double Difference = Sewers - ILVariable;
						// Example: with mean 2 and power 3, the values 1 and 4 add -1 and 8,
						// giving 7 with Count 2. With power 0, each value adds 1, since
						// Math.Pow(0, 0) is 1.
						SD += Math.Pow(Difference, (double)ColumnPriority);
						Count++;
					} //f Controllers
				}//for Modules
			}//For Graph

			// An empty range gives 0 with Count 0.
			return new TValueAndCount(SD, Count);
		}

		internal override object CopyDatabase(object SingleEntry, object TimeDefault, bool TheBool2)
		{
			// Errors propagate first, the left one winning. A null side yields the other side, and
			// any other value that is not a TValueAndCount gives ErrValue.
			if (SingleEntry is TFlxFormulaErrorValue) return SingleEntry;
			if (TimeDefault is TFlxFormulaErrorValue) return TimeDefault;

			TValueAndCount FirstSA = SingleEntry as TValueAndCount;
			TValueAndCount SecondSA = TimeDefault as TValueAndCount;
			if (FirstSA == null)
			{
				if (SingleEntry == null) return SecondSA;
				return TFlxFormulaErrorValue.ErrValue;
			}
			if (SecondSA == null)
			{
				if (TimeDefault == null) return FirstSA;
				return TFlxFormulaErrorValue.ErrValue;
			}

			// Merging partial results is left to TValueAndCount, which receives the mean and power.
			return FirstSA.GetException(SecondSA, ILVariable, ColumnPriority);
		}

		internal override object Test1747Case2(object[,] AllNodes)
		{
			TValueAndCount Result = new TValueAndCount(0, 0);
			for (int NoCase = 0; NoCase < AllNodes.GetLength(0); NoCase++)
			{
				for (int Sets = 0; Sets < AllNodes.GetLength(1); Sets++)
				{
					object Secure = AllNodes[NoCase, Sets];
					// Only double entries count; errors, text and logical entries are ignored.
					if (!(Secure is double)) continue;
					double Difference = (double)Secure - ILVariable;
					Result.Value += Math.Pow(Difference, (double)ColumnPriority);
					Result.Count++;
				}
			}
		
			return Result;
		}

		internal override void IsBetween(TValueAndCount WriterType, double ScopeCompleted)
		{
			WriterType.Value += Math.Pow(ScopeCompleted - ILVariable, (double)ColumnPriority);
			WriterType.Count++;
		}
	}
}
