/*
 * Applies a named cell format to a shifted range during report generation, and keeps a list of
 * such format operations. PersonElement.Dominates takes the range from ConsoleTarget, evaluates
 * the format name and its arguments, resolves them through PortFinder into a Counted, and sets the
 * format on the ExcelFile either whole or partially. ConfigLog stores copies of operations and can
 * later move every operation added since its previous repositioning to a single cell.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Report
{

    /// <summary>
    /// A class to hold an update operation
    /// </summary>
    internal class PersonElement : ConsoleTarget
    {
        /// <summary>
        /// Lookup of named formats and user formats that turns the evaluated name into a Counted.
        /// </summary>
        PortFinder TheUrlResolver;
        TOneCellValue CommandMargin;
        /// <summary>
        /// Arguments passed to user formats; evaluated on each run, and may be null for none.
        /// </summary>
        private TOneCellValue[] Overridable;

        internal PersonElement(PortFinder SystemState, TOneCellValue HasPath, TOneCellValue Variadic, TOneCellValue[] FlowDirection, int Acknowledged, int SqlDbType)
            : base(HasPath, NullIdentifier.EndConstructor, Acknowledged, SqlDbType)
        {
            TheUrlResolver = SystemState;
            CommandMargin = Variadic;
            Overridable = FlowDirection;
        }

        internal override void Dominates(ExcelFile ThirdOne, LightenBlendOp AllTasks, DefaultImpl IsWin32)
        {
            int newFirstRow, newFirstCol, newLastRow, newLastCol;
            // Edges can shift by different amounts, since some may be absolute, so the min/max
            // below keep the first corner before the last.
            OnViewCreate(AllTasks, out newFirstRow, out newFirstCol, out newLastRow, out newLastCol);

            int left = Math.Min(newFirstRow, newLastRow);
            int top = Math.Min(newFirstCol, newLastCol);
            int right = Math.Max(newFirstRow, newLastRow);
            int bottom = Math.Max(newFirstCol, newLastCol);
           
            CaseLabel FormatName = new CaseLabel();
            FormatName.CorFunction = ThirdOne;
            // The format name is evaluated with the same one-less row and column convention used
            // for the range.
            CommandMargin.CanBeVolatile(LogicalTime - 1, SeatType - 1, 0, 0, FormatName);

            TXlsCellRange cr = new TXlsCellRange(left, top, right, bottom);
            object[] Templates = PortFinder.MaxLinesTest(ThirdOne, LogicalTime - 1, SeatType - 1, 0, 0, Overridable);
            Counted FormatProvider1 = TheUrlResolver.ReadInterfaces(DtoChildObject.DetachDragDrop(FormatName.Doers), ThirdOne, cr, Templates);
            // A null ResetContent means the whole format is applied by index; otherwise only the
            // parts flagged in ResetContent are applied, with AlreadyExists passed as the
            // external-borders flag.
            if (FormatProvider1.ResetContent == null)
            {
                // If neither a format nor an index is available, the range is left unchanged.
                if (FormatProvider1.PassesSource())
                {
                    ThirdOne.SetCellFormat(left, top, right, bottom, FormatProvider1.Test2x0x0(ThirdOne));
                }
            }
            else
            {
                if (FormatProvider1.PassesSource())
                {
                    ThirdOne.SetCellFormat(left, top, right, bottom, FormatProvider1.NameConflict3(ThirdOne), FormatProvider1.ResetContent, FormatProvider1.AlreadyExists);
                }
            }
        }

        /// <summary>
        /// Shallow copy: the clone shares the TOneCellValue objects and the argument array with the
        /// original.
        /// </summary>
        internal PersonElement WriteTraceLog()
        {
            return (PersonElement)MemberwiseClone();
        }

        /// <summary>
        /// Collapses the range to the single cell at Row and Col.
        /// </summary>
        internal void FindAndModify(int Row, int Col)
        {
            TargetSize = Row;
            LastRow = Row;
            DeadLetter = Col;
            LastCol = Col;
        }

        /// <summary>
        /// Runs the update with only row and column offsets and no DefaultImpl to notify.
        /// </summary>
        internal void InitAsync(ExcelFile Xls, int RowOffset, int ColOffset)
        {
            Dominates(Xls, new LightenBlendOp(RowOffset, ColOffset, 0, 0, 0, 0), null);
        }

        /// <summary>
        /// Also disposes each argument value and drops the array before the base releases its own
        /// reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (CommandMargin != null) CommandMargin.Dispose();
                CommandMargin = null;
                if (Overridable != null)
                {
                    for (int i = 0; i < Overridable.Length; i++)
                    {
                        if (Overridable[i] != null) Overridable[i].Dispose();
                    }
                    Overridable = null;
                }
                
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A list with all update operations that needs to be done to the last insert.
    /// </summary>
    internal class ConfigLog : System.Collections.IEnumerable, IEnumerable<PersonElement>
	{
		#region Private Fields
		private readonly List<PersonElement> FDeleteOperations;
        /// <summary>
        /// Index of the first operation not yet moved by TestMinLocal; everything before it keeps
        /// its earlier cell.
        /// </summary>
        private int TestFilters;
		#endregion

		#region Constructors

		internal ConfigLog()
		{
			FDeleteOperations = new List<PersonElement>();
		    TestFilters = 0;
		}
		#endregion

        #region Public Methods

        internal void StatusMessage2(PersonElement Operation)
        {
            // Stores a copy, so later calls such as FindAndModify on the stored item leave the
            // caller's object unchanged and vice versa.
            FDeleteOperations.Add(Operation.WriteTraceLog());
        }

        internal void TestMinLocal(int Row, int Col)
        {
            int Count = FDeleteOperations.Count;
            // Only operations added since the last call are moved: add three, call, add two more,
            // and the next call touches only indices 3 and 4.
            for (int j = TestFilters; j < Count; j++)
            {
                FDeleteOperations[j].FindAndModify(Row, Col);
            }
            TestFilters = Count;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return FDeleteOperations.GetEnumerator();
        }

        IEnumerator<PersonElement> IEnumerable<PersonElement>.GetEnumerator()
        {
            return FDeleteOperations.GetEnumerator();
        }

		#endregion
	}
}
