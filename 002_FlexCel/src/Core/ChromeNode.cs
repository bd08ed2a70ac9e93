/*
 * Computes the OR of a cell range or a constant array. OnFailed walks the range and returns TRUE
 * at the first TRUE value, ButtonClick merges two partial results, and Test1747Case2 handles
 * arrays in memory. FALSE is returned only when at least one value converted and none was TRUE;
 * with no convertible value, the result is #VALUE!.
 */
using System;
using FlexCel.Core;



namespace FlexCel.Core
{
	/// <summary>
	/// Implements the OR function.
	/// </summary>
	internal class ChromeNode: TRangeAggregator
	{
		private ChromeNode()
		{


		}

		/// <summary>
		/// Returns the result of OR(range).
		/// </summary>
		/// <returns>A result or an error.</returns>
		internal override object OnFailed(TFormulaCellContext Successor, string SmtpPort, int RememberMe, int ModulePath, int FileReader, int LastFinished, int PaddingLeft, int LineStrings, TEvalState SetOnly, TEvaluationId IsNotId)
		{
			bool CState = false;

			SendRunnerPage(ref RememberMe, ref ModulePath, ref FileReader, ref LastFinished, ref PaddingLeft, ref LineStrings);

			// A range of one cell returns that cell's value exactly as VisitChoice gives it,
			// skipping the boolean rules below.
			if (RememberMe == ModulePath && FileReader == PaddingLeft && LastFinished == LineStrings) //单个单元格
			{
				return VisitChoice(Successor .Workbook.Adjust(RememberMe, FileReader, LastFinished, -1, SetOnly, IsNotId), Successor.Dates1904);
			}

			for (int s = RememberMe; s <= ModulePath; s++)
			{
				int RowCount = Successor .Workbook .GetRowCount(s);

				for (int t = FileReader; t <= PaddingLeft; t++)
				{
					if (t > RowCount) break;

					if (SetOnly.Markers && Successor .Workbook .GetRowHidden(s, t)) continue;

					// Column indexes run from the right edge of the row leftward. Out-of-range or
					// zero columns are skipped, and the loop ends once a column falls left of the
					// start.
					for (int u = Successor.Workbook .ColToIndex(s, t, LineStrings); u > 0; u--)
					{
						int ActCol = Successor.Workbook .ColFromIndex(s, t, u);
						if (ActCol > LineStrings || ActCol == 0) continue;
						if (ActCol < LastFinished) break;

						object obj = VisitChoice(Successor .Workbook .Adjust(s, t, ActCol, u, SetOnly, IsNotId), Successor .Dates1904);
						TFlxFormulaErrorValue? ErrObj = obj as TFlxFormulaErrorValue?;
						if (ErrObj != null)
						{
							// Errors are skipped when CurrentMembers is set; otherwise the first
							// one found is returned.
							if (SetOnly .CurrentMembers) continue;
							return ErrObj;
						}

						// StateDef makes any readable non-error cell turn the whole result into
						// #N/A.
						if (SetOnly .StateDef) return TFlxFormulaErrorValue.ErrNA;

						bool b; //set when we convert value to boolean.
						// Values that cannot become booleans, such as text, neither decide the
						// result nor count toward FALSE.
						if (TParsedToken.UpdateSeats(obj, out b))
						{
							if (b) return true;
							else CState = true;
						}
					}
				}
			}
 			if (CState == true) return false;
			return TFlxFormulaErrorValue.ErrValue;
		}

		internal override object ButtonClick(object ExpirationTime, object SpaRoom1, bool DesiredValue)
		{

			if (ExpirationTime is TFlxFormulaErrorValue) return ExpirationTime;
			if (SpaRoom1 is TFlxFormulaErrorValue) return SpaRoom1;

			bool X = false;
			// Null stands for a part not yet set, so the other operand is returned as it is.
			if (ExpirationTime == null) return SpaRoom1; //(not set)|y -> y

			if (!(TParsedToken.UpdateSeats(ExpirationTime, out X))) return TFlxFormulaErrorValue.ErrValue; //"hola" | y -> #VALUE!

			bool Y = false;
			if (SpaRoom1 == null) return ExpirationTime; //x|(not set) -> x
			if (!(TParsedToken.UpdateSeats(SpaRoom1, out Y))) return TFlxFormulaErrorValue.ErrValue; //x | "hola" -> #VALUE!


            return X | Y;
		}


		//Should work with Range
		internal override object Test1747Case2(object[,] WindowCommands)
		{
			bool CState = false;
			for (int r = 0; r < WindowCommands.GetLength(0); r++)
			{
				for (int c = 0; c < WindowCommands.GetLength(1); c++)
				{
					object val = WindowCommands[r, c];

					// Only boxed booleans count in arrays, so {0, FALSE} gives FALSE while {0,
					// "x"} gives #VALUE!.
					bool? b = val as bool?;
					if (b != null)
					{
						if (b.Value) return true;
						else CState = true;
					}
				}
			}
 			if (CState == true) return false;
			return TFlxFormulaErrorValue.ErrValue;

		}

		/// <summary>
		/// With no fields to hold state, one shared instance is enough; the private constructor
		/// prevents others.
		/// </summary>
		internal static readonly ChromeNode CssUrlRegex = new ChromeNode();

	}

}
