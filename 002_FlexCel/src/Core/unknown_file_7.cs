/*
 * Counts how many numbers fall into each of a set of bins. VerifyCallback turns the bin array into
 * (position, bound) pairs sorted by bound. AsHandled, which works over worksheet cells, and
 * Test1747Case2, which works over an array, both send each number to Described. The result is a
 * one-column array with one count per bin in the bins' original order, plus a final row for values
 * above every bound.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    struct ExecuteMethod : IComparable, IComparable<ExecuteMethod>
	{
		public int HandlerMock;
        public double ColumnHandle;

		public ExecuteMethod(int Provider, double CanUndo)
		{
			HandlerMock = Provider;
			ColumnHandle = CanUndo;
		}

		public int CompareTo(object AssertUser)
		{
			if (!(AssertUser is ExecuteMethod)) return -1;
			return CompareTo((ExecuteMethod)AssertUser);
		}

		public int CompareTo(ExecuteMethod IsMono)
		{
			// Pairs are ordered by value only, which the sort and the BinarySearch in Described
			// rely on; HandlerMock plays no part.
			return ColumnHandle.CompareTo(IsMono.ColumnHandle);
		}
    }

	internal class SeatCreated : TRangeAggregator
	{
		private readonly List<ExecuteMethod> LogsJson;

		private SeatCreated(List<ExecuteMethod> Details)
		{
			LogsJson = Details;
		}

        public static SeatCreated VerifyCallback(object[,] RoundingMode)
        {
			List<ExecuteMethod> lst = LoadCljScript(RoundingMode);
			if (lst == null) return null;

			return new SeatCreated(lst);
		}

		private static List<ExecuteMethod> LoadCljScript(object[,] ClassSize)
		{
			int rows = ClassSize.GetLength(0);
			int cols = ClassSize.GetLength(1);
			List<ExecuteMethod> lst = new List<ExecuteMethod>(rows * cols);

			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < cols; c++)
				{
					// Any error in the bins array makes VerifyCallback return null.
					if (ClassSize[r,c] is TFlxFormulaErrorValue)
					{
						return null;
					}
					if (ClassSize[r,c] is double )
					{
						// The stored position counts numeric entries only; text and empty cells
						// are skipped and take no position.
						lst.Add(new ExecuteMethod(lst.Count, (double)ClassSize[r,c]));
					}
				}
			}
			
			// With no numeric bins, a single bin at 0 keeps the count array two entries long.
			if (lst.Count == 0) lst.Add(new ExecuteMethod(0, 0.0));

			lst.Sort();
			return lst;
		}

		internal override object  AsHandled(TFormulaCellContext ExpandedIcon, string ImageSize, int HasStackTrace, int KbQuestion, int CurrentSchemas, int FullSystemPath, int ParentNode, int TraceOutput,  TEvalState AsByteArray,  TEvaluationId  VarCallsites)
		{
		    double[] Counts = new double[LogsJson.Count + 1];
			SendRunnerPage(ref HasStackTrace, ref KbQuestion, ref CurrentSchemas, ref FullSystemPath, ref ParentNode, ref TraceOutput);

			for (int r = HasStackTrace; r <= KbQuestion; r++)
			{
				int maxCol = ExpandedIcon.Workbook.GetRowCount(r);
				for (int c = CurrentSchemas; c <= ParentNode; c++)
				{
					if (c > maxCol) break;
                    // Hidden cells are skipped only when the eval state's Markers flag is set.
                    if (AsByteArray.Markers && ExpandedIcon.Workbook.GetRowHidden(r, c)) continue;
					for (int g = ExpandedIcon.Workbook.ColToIndex(r, c, TraceOutput); g > 0; g--)
					{
						int j = ExpandedIcon.Workbook.ColFromIndex((int)r, c, g);
						if (j > TraceOutput || j == 0) continue;
						if (j < FullSystemPath) break;
						TCellType ct;
						TFlxFormulaErrorValue err;
                        // A cell is counted only when it reads as a Number. When err differs from
                        // RemoteBodyName, that error is returned unless ImportSym is set, in which
                        // case the cell is skipped.
                        double d = (double)ExpandedIcon.Workbook.Adjust(r, c, j, g, AsByteArray, VarCallsites, out ct, out err ); if (err != TFlxFormulaErrorValue.RemoteBodyName) { if (AsByteArray.ImportSym ==false) return err; } else if (ct == TCellType.Number) Described(Counts, d);
					}
				}
			}

			return LazyEnumerable(Counts);
		}

		private void Described(double[] CursorIds, double Endpoints)
		{
			int i = LogsJson.BinarySearch(new ExecuteMethod(0, Endpoints));
			// Example with bins 3 and 1, sorted to (pos 1, value 1) and (pos 0, value 3). Value 2
			// is not found and ~i gives 1, so the count for pos 0 rises. Value 1 is found and
			// counts for pos 1. Value 5 gives 2, which equals Count, so it goes to the overflow
			// slot.
			if (i < 0) i = ~i;
			if (i == LogsJson.Count) 
			{
				CursorIds[i]++;
			}
			else
			{
				CursorIds[LogsJson[i].HandlerMock]++;
			}
		}

		private static object[,] LazyEnumerable(double[] MyString)
		{
			object[,] Result = new object[MyString.Length, 1];
			for (int i = 0; i < MyString.Length; i++)
			{
				Result[i, 0] = MyString[i];
			}
			return (Result);
		}

        internal override object TestPushAll(object EmptyContent, object ErrorOutput, bool EnumValue)
        {
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal override object Test1747Case2(
			object[,] AInteger)
		{
			double[] rv = new double[LogsJson.Count + 1];

			for (int r = 0; r < AInteger.GetLength(0); r++)
			{
				for (int c = 0; c < AInteger.GetLength(1); c++)
				{
					object p = AInteger[r, c];
					// The first error value in the data is returned as the whole result;
					// non-numeric entries are ignored.
					if(p is TFlxFormulaErrorValue) return p;

					if (p is double) Described(rv, (double)p);
				}
			}

			return LazyEnumerable(rv);
		}        
	}
}
