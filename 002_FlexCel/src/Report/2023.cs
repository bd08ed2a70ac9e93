/*
 * Applies a named or user-defined format to a cell range while a report is written. ObjectReader
 * evaluates a format-name expression and its parameters at its own cell and resolves the name
 * through CV_SIGNATURE. It then sets the format on the source range, either by index or through an
 * apply mask. EqualValidator collects copies of these readers and positions the newly added ones
 * at a cell. GenericClass.AddEdgeToSEL, used by TypeParameter, evaluates one value to a double.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ObjectReader: ChromeContent
	{
		private CV_SIGNATURE signe;
		private TOneCellValue resultOffset;
		private TOneCellValue[] params1;

		internal ObjectReader(CV_SIGNATURE Dependences, TOneCellValue resultOffset, TOneCellValue resultSize, TOneCellValue[] params1, int row, int col)
			: base(resultOffset, ParserState.OffParent, row, col)
		{
			this.signe = Dependences;
			// The resultSize argument is stored in the field named resultOffset, while the
			// resultOffset argument goes to the base constructor.
			this.resultOffset = resultSize;
			this.params1 = params1;
		}

		/// <summary>
		/// Corners from SetSourceValue are normalized so the order they arrive in does not matter;
		/// for example, rows 8 and 3 give top 3 and bottom 8.
		/// </summary>
		internal override void WriteCompleted(FlexCel.Core.ExcelFile cloneExample, ResourceLoader Parametros, ConstantCast workbookColl)
		{
			int row1, col1, row2, col2;
			SetSourceValue(Parametros, out row1, out col1, out row2, out col2);

			int sourceTopResult = Math.Min(row1, row2);
			int sourceLeftResult = Math.Min(col1, col2);
			int sourceBottomResult = Math.Max(row1, row2);
			int sourceRightResult = Math.Max(col1, col2);

			CaseStatement ftVisitor = new CaseStatement();
			ftVisitor.InsertMarker = cloneExample;

			// Evaluates the format-name expression at the zero-based cell (Value2 - 1,
			// CaseClauseRole - 1); the parameters below are evaluated at the same position.
			resultOffset.LoadModules(Value2 - 1, CaseClauseRole - 1, 0, 0, ftVisitor);
			TXlsCellRange resultRange = new TXlsCellRange(sourceTopResult, sourceLeftResult, sourceBottomResult, sourceRightResult);
			object[] arguments = CV_SIGNATURE.DataTypesTest(cloneExample, Value2 - 1, CaseClauseRole - 1, 0, 0, params1);
            ETagTuple fe = signe.Connect(JsonException.IdentityTest1(ftVisitor.ToolbarTop), cloneExample, resultRange, arguments);
			// With no apply mask, the whole format is set by its index. With a mask, the
			// TFlxFormat is applied through the mask and the AsKeywordRole flag. Nothing is
			// written when the tuple has neither an index nor a format.
			if (fe.SomeUtcTime == null)
			{
				if (fe.ParseSnippet())
				{
					cloneExample.SetCellFormat(sourceTopResult, sourceLeftResult, sourceBottomResult, sourceRightResult, fe.ToTextRun(cloneExample));
				}
			}
			else
			{
				if (fe.ParseSnippet())
				{
					cloneExample.SetCellFormat(sourceTopResult, sourceLeftResult, sourceBottomResult, sourceRightResult, fe.DoDisable(cloneExample), fe.SomeUtcTime, fe.AsKeywordRole);
				}
			}
		}

		/// <summary>
		/// Shallow copy: the clone shares signe, the expression objects and the params1 array with
		/// this instance.
		/// </summary>
		internal ObjectReader ForFolder()
		{
			return (ObjectReader)MemberwiseClone();
		}

		/// <summary>
		/// Collapses the inherited position fields to a single cell: two are set to row and two to
		/// col.
		/// </summary>
		internal void FromXmlString(int row, int col)
		{
			ItemsSource = row;
			EncLog = row;
			SelectMatch = col;
			LatestTasks = col;
		}

		/// <summary>
		/// Applies the format at one cell reference, passing zeros for the other ResourceLoader
		/// values and no ConstantCast.
		/// </summary>
		internal void FromHexChar(FlexCel.Core.ExcelFile workbook, int cellReferenceRow, int cellReferenceCol)
		{
			WriteCompleted(workbook, new ResourceLoader(cellReferenceRow, cellReferenceCol, 0, 0, 0, 0), null);
		}

		/// <summary>
		/// Fields are set to null after disposal so that a repeated call skips them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (resultOffset != null) resultOffset.Dispose();
				resultOffset = null;
				if (params1 != null)
				{
					for (int tc = 0; tc < params1.Length; tc++)
					{
						if (params1[tc] != null) params1[tc].Dispose();
					}
				}
				params1 = null;
			}

			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Keeps clones of the added ObjectReader entries; lastProcessed marks how many have already
	/// been moved to a cell.
	/// </summary>
	internal class EqualValidator: IEnumerable<ObjectReader>
	{
		private readonly List<ObjectReader> Formulas;
		private int lastProcessed;

		internal EqualValidator()
		{
			Formulas = new List<ObjectReader>();
			lastProcessed = 0;
		}

		internal void Operate(ObjectReader f)
		{
			Formulas.Add(f.ForFolder());
		}

		/// <summary>
		/// Only entries added since the previous call are positioned. Example: add 3 and call, and
		/// entries 0 to 2 move, leaving lastProcessed at 3; add 2 more, and the next call moves
		/// only entries 3 and 4.
		/// </summary>
		internal void SetRulersUnit(int actualRow, int actualCol)
		{
			int count = Formulas.Count;
			for (int tc = lastProcessed; tc < count; tc++)
			{
				Formulas[tc].FromXmlString(actualRow, actualCol);
			}

			lastProcessed = count;
		}

		#region IEnumerable<ObjectReader> Members

		IEnumerator<ObjectReader> IEnumerable<ObjectReader>.GetEnumerator()
		{
			return ((IEnumerable<ObjectReader>)Formulas).GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return ((IEnumerable<ObjectReader>)Formulas).GetEnumerator();
		}

		#endregion
	}

	internal class TypeParameter
	{
		internal ProgramBase Confirm;
		internal Summary1 LoginView;
		internal TOneCellValue TypeId;
		internal TOneCellValue RecordedText;

		internal TypeParameter(ProgramBase parent, Summary1 function, TOneCellValue hostArrayFormula,
			TOneCellValue customValue)
		{
			Confirm = parent;
			LoginView = function;
			TypeId = hostArrayFormula;
			RecordedText = customValue;
		}

        internal static double WriteRowCount(FlexCel.Core.ExcelFile cloneExample, TOneCellValue customValue)
        {
            return GenericClass.AddEdgeToSEL(cloneExample, customValue);
        }
	}

	internal class GenericClass
	{
		internal MyRequestModel WhereKeyword;
		internal MyRequestModel AsOfDateTime;
		internal TOneCellValue Phonenumber;
		internal TOneCellValue ThreadId;

		internal GenericClass(MyRequestModel who, MyRequestModel property, TOneCellValue value,
			TOneCellValue address)
		{
			WhereKeyword = who;
			AsOfDateTime = property;
			Phonenumber = value;
			ThreadId = address;
		}

        /// <summary>
        /// A null value gives 0. Otherwise the value is evaluated at position zero and converted
        /// with the current culture, so a null result gives 0 and a non-numeric string throws
        /// FormatException.
        /// </summary>
        internal static double AddEdgeToSEL(FlexCel.Core.ExcelFile cloneExample, TOneCellValue customValue)
        {
            if (customValue == null) return 0;
            CaseStatement evaluator = new CaseStatement();
            evaluator.InsertMarker = cloneExample;
            customValue.LoadModules(0, 0, 0, 0, evaluator);
            return Convert.ToDouble(evaluator.ToolbarTop, System.Globalization.CultureInfo.CurrentCulture);
        }

	}
}
