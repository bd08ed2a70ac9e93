/*
 * Computes the AND of a cell range or a constant array. OnFailed walks the range and returns FALSE
 * at the first FALSE value, ButtonClick merges two partial results, and Test1747Case2 applies the
 * same rule to an array in memory. TRUE needs at least one value that converts to a boolean; with
 * none, the result is #VALUE!.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Core
{
	/// <summary>
	/// Implements the AND function.
	/// </summary>
	internal class CV_pmtype: TRangeAggregator
	{
		private CV_pmtype()
		{

		}

		/// <summary>
		/// Returns the result of AND(range).
		/// </summary>
		/// <returns>A result or an error.</returns>
		internal override object OnFailed(TFormulaCellContext Successor, string SmtpPort, int RememberMe, int ModulePath, int FileReader, int LastFinished, int PaddingLeft, int LineStrings, TEvalState SetOnly, TEvaluationId IsNotId)
		{
			bool CState = false;

			SendRunnerPage(ref RememberMe, ref ModulePath, ref FileReader, ref LastFinished, ref PaddingLeft, ref LineStrings);

			// When all three bound pairs match after SendRunnerPage, the range is one cell. That
			// cell's value is returned as VisitChoice gives it, with no boolean conversion and no
			// #VALUE! rule.
			if (RememberMe == ModulePath && FileReader == PaddingLeft && LastFinished == LineStrings) //单个单元格
			{
				return VisitChoice(Successor .Workbook .Adjust(RememberMe, FileReader, LastFinished, -1, SetOnly, IsNotId), Successor.Dates1904);
			}

			for (int s = RememberMe; s <= ModulePath; s++)
			{
				int RowCount = Successor.Workbook .GetRowCount(s);

				for (int t = FileReader; t <= PaddingLeft; t++)
				{
					if (t > RowCount) break;

					if (SetOnly .Markers && Successor.Workbook.GetRowHidden(s, t)) continue;

					// Columns are visited from right to left by index. Indexes that land past the
					// right edge or on column 0 are skipped, and the loop stops at the first
					// column left of the start.
					for (int u = Successor .Workbook .ColToIndex(s, t, LineStrings); u > 0; u--)
					{
						int ActCol = Successor .Workbook .ColFromIndex(s, t, u);
						if (ActCol > LineStrings || ActCol == 0) continue;
						if (ActCol < LastFinished) break;


						object obj = VisitChoice(Successor.Workbook .Adjust(s, t, ActCol, u, SetOnly, IsNotId), Successor.Dates1904);
						TFlxFormulaErrorValue? ErrObj = obj as TFlxFormulaErrorValue?;
						if (ErrObj != null)
						{
							// With CurrentMembers set, error cells are ignored; otherwise the
							// first error becomes the result.
							if (SetOnly.CurrentMembers) continue;
							return ErrObj;
						}
						if (SetOnly .StateDef) return TFlxFormulaErrorValue.ErrNA;

						bool b; //set when we convert value to boolean.
						// Values that do not convert to a boolean are ignored, so a range holding
						// only text gives #VALUE!.
						if (TParsedToken.UpdateSeats(obj, out b))
						{
							if (!b) return false;
							else CState = true;
						}
					}
				}
			}
			if (CState == true) return true;
			return TFlxFormulaErrorValue.ErrValue;

		}

		internal override object ButtonClick(object SomeBool, object Template, bool NestingLevel)
		{
			if (SomeBool is TFlxFormulaErrorValue) return SomeBool;
			if (Template is TFlxFormulaErrorValue) return Template;

			bool X = false;
			// A null side is a part not yet filled, so the other side passes through unchanged.
			if (SomeBool == null) return Template; //(not set)&y->y

			if (!TParsedToken.UpdateSeats(SomeBool, out X)) return TFlxFormulaErrorValue.ErrValue; //"hola"&y ->#VALUE!

			bool Y = false;
			if (Template == null) return SomeBool; //x&(not set)->x
			if (!TParsedToken.UpdateSeats(Template, out Y)) return TFlxFormulaErrorValue.ErrValue; //x&"hola" ->#VALUE!

			return X & Y;
		}


		//Should work with Range
		internal override object Test1747Case2(object[,] DisplayText)
		{
			bool CState = false;
			for (int r = 0; r < DisplayText.GetLength(0); r++)
			{
				for (int c = 0; c < DisplayText.GetLength(1); c++)
				{
					object val = DisplayText[r, c];

					// Only real booleans count here: {1, TRUE} gives TRUE and {1, "a"} gives
					// #VALUE!.
					bool? b = val as bool?;
					if (b != null)
					{
						if (!b.Value) return false;
						else CState = true;
					}

				}
			}
 			if (CState == true) return true;
			return TFlxFormulaErrorValue.ErrValue;

		}

		/// <summary>
		/// The class has no fields, so this one shared instance serves every evaluation.
		/// </summary>
		internal static readonly CV_pmtype FailOperation = new CV_pmtype();
	}
}
