/*
 * Counts how many values of a range or array fall into each bin of FREQUENCY. ToStreamHead builds
 * the bins from a constant array. OnFailed or Test1747Case2 then tallies the values through
 * GetXrdElements, and RaiseEvent returns the counts as a one-column array with one row more than
 * there are bins. ButtonClick cannot merge partial counts and answers #N/A.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;


namespace FlexCel.Core
{
	/// <summary>
	/// Implements the FREQUENCY function.
	/// </summary>
	internal class Unsubscribe: TRangeAggregator
	{
		private readonly List<CheckIdWindow> FilePrefix; //sorted array of values.

		//Creates a new instance with an already sorted list of bins.
		private Unsubscribe(List<CheckIdWindow> TextEditor)
		{
			FilePrefix = TextEditor;
		}

		public static Unsubscribe ToStreamHead(object[,] IsConnected)
		{
			List<CheckIdWindow> aPool = Validate(IsConnected);
			// An error anywhere in the bins array yields null instead of an instance.
			if (aPool == null) return null;
			return new Unsubscribe(aPool); //no need to clone because Validate already created a new list.
		}

		private static List<CheckIdWindow> Validate(object[,] ActualName)
		{
			int Rows = ActualName.GetLength(0);
			int Cols = ActualName.GetLength(1);
			List<CheckIdWindow> Input = new List<CheckIdWindow>(Rows * Cols);

			for (int r = 0; r < Rows; r++)
			{
				for (int c = 0; c < Cols; c++)
				{
					if (ActualName[r, c] is TFlxFormulaErrorValue) return null;
					// Each bin is tagged with Input.Count, its position among the numeric entries
					// before sorting. Entries that are neither numbers nor errors are dropped.
					if (ActualName[r, c] is double) Input.Add(new CheckIdWindow(Input.Count, (double)ActualName[r, c]));
				}
			}

			// With no numeric bins, a single bin of 0 at position 0 is used, which gives two
			// counts.
			if (Input.Count == 0) Input.Add(new CheckIdWindow(0, 0));

			Input.Sort();
			return Input;
		}

		internal override object OnFailed(TFormulaCellContext Overview, string Visible, int KeysAsStrings, int IsWin32, int ExceptionType, int MetadataName, int NameStyle, int SaveAs, TEvalState FilteredItems, TEvaluationId RequiredInput)
		{
			// There is one slot per bin plus a final one for values past every bin, so two bins
			// give three rows.
			double[] Count = new double[FilePrefix.Count + 1];

			SendRunnerPage(ref KeysAsStrings, ref IsWin32, ref ExceptionType, ref MetadataName, ref NameStyle, ref SaveAs);

			//recorrer todos los ranges
			for (int s = KeysAsStrings; s <= IsWin32; s++)
			{
				int CCount = Overview.Workbook.GetRowCount(s);
				for (int t = ExceptionType; t <= NameStyle; t++)
				{
					if (t > CCount) break;

					if (FilteredItems.Markers && Overview.Workbook.GetRowHidden(s, t)) continue;

					for (int u = Overview.Workbook.ColToIndex(s, t, SaveAs); u > 0; u--)
					{
						int ActCol = Overview.Workbook.ColFromIndex(s, t, u);
						if (ActCol > SaveAs || ActCol == 0) continue;
						if (ActCol < MetadataName) break;

						TCellType CType;
						TFlxFormulaErrorValue Error;
						double d = Overview.Workbook.UpdateQuery(s, t, ActCol, u, FilteredItems, RequiredInput, out CType, out Error);
						if (Error != TFlxFormulaErrorValue.ErrNoError)
						{
							if (FilteredItems.CurrentMembers) continue;
							return Error;
						}

						if (CType == TCellType.Value) GetXrdElements(Count, d);
					}
				}
			}

			return RaiseEvent(Count);
		}

		private void GetXrdElements(double[] LoadedAssembly, double ScrollMode)
		{
			int i = FilePrefix.BinarySearch(new CheckIdWindow(0, ScrollMode));
			// With no exact match, List.BinarySearch returns the complement of the insertion
			// point, so ~i is the first bin that sorts after the value. An index equal to the
			// count is the overflow slot.
			if (i < 0) i = ~i;
			if (i == FilePrefix.Count)
			{
				LoadedAssembly[i] ++;
				return;
			}
			// The count goes to the slot named by the matched bin's Awaiter, not to its sorted
			// index.
			LoadedAssembly[FilePrefix[i].Awaiter] ++;
		}

		private static object[,] RaiseEvent(double[] SimpleValue)
		{
			object[,] ret = new object[SimpleValue.Length,1];
			for (int i = 0; i < SimpleValue.Length; i++)
			{
				ret[i, 0] = SimpleValue[i];
			}
			return ret;
		}

		internal override object ButtonClick(object CloseOutput, object OrderDate, bool ListingContext)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}


		//Should work with range.
		internal override object Test1747Case2(object[,] Nullreal)
		{
			double[] Count = new double[FilePrefix.Count + 1];
			for (int r = 0; r < Nullreal.GetLength(0); r++)
			{
				for (int c = 0; c < Nullreal.GetLength(1); c++)
				{
					object val = Nullreal[r, c];
					// Unlike in ranges, an error in the array always ends the tally with that
					// error.
					if (val is TFlxFormulaErrorValue) return val;
					if (val is double) GetXrdElements(Count, (double)val);
				}
			}

			return RaiseEvent(Count);
		}
	}
}
