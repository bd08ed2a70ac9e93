using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A list of LockStatement objects.
    /// </summary>
    internal class JobDetailImpl<T> where T: LockStatement 
    {
        /// <summary>
        /// List of lockStatements
        /// </summary> 
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This is a fast performance internal collection.")]
        protected List<T> Override;    

        /// <summary>
        /// Set to 1 every time the list or its statements are changed.
        /// </summary>
        internal int EmptyEdit;

        /// <summary>
        /// Creates a new list of lock statement.
        /// </summary>
        internal JobDetailImpl()
        {
            Override = new List<T>();
        }

        /// <summary>
        /// Adds a new lock statement to the list.
        /// </summary>
        /// <param name="Value4">Lock to add.</param>
        internal void CreateTextMap(T Value4)
        {
            EmptyEdit = 1;
            Override.Add(Value4);
        }

        /// <summary>
        /// Gets the <see cref="T:LockStatement"/> object from the index specified.
        /// </summary>
        /// <param name="StartFromChar">The index of the lockStatement to get.</param>
        /// <returns>The lockStatement at the index specified.</returns>       
        internal T this[int StartFromChar]
        {
            get
            {
                return Override[StartFromChar];
            }
        }       

        /// <summary>
        /// The number of locks on this collection.
        /// </summary>
        internal int TypeInstance
        {
            get
            {
                return Override.Count;
            }
        }

        /// <summary>
        /// Removes all lockstatemens from the list.
        /// </summary>
        internal void VisitLambda()
        {
            EmptyEdit = 1;
            Override.Clear();
        }

        /// <summary>
        /// Adds copies of all lock statements in another list.
        /// </summary>
        /// <param name="Instructions">The list of lock statements we want to read.</param>
        /// <param name="ErrorInfo">Shared error information that can be modified if an error is found.</param>
        internal void GetStackRange(JobDetailImpl<T> Instructions, ErrorContext ErrorInfo)
        {
            // Copying a list into itself is refused, because adding to the same list while looping
            // over it would make the count grow on every step and the loop would never end.
            if (Instructions.Override == Override) StopOption.ColumnDouble(XlsErr.ErrInternal);
            // The change mark is set even when the source list is empty, so an empty copy still
            // counts as an edit.
            EmptyEdit = 1;
            for (int i = 0; i < Instructions.TypeInstance; i++)
            {
                // Each statement is copied before it is added, so the two lists never share a
                // statement object.
                CreateTextMap((T)LockStatement.GetMembers(Instructions[i], ErrorInfo));
            }
        }

        /// <summary>
        /// Removes all cell flags on the list of statements that fall inside or intersects <paramref name="OriginRange"/>. Uses whole columns and whole rows.
        /// </summary>
        /// <param name="Fonts">Shared cell flags.</param>
        /// <param name="StyledCache">Shared row and column info.</param>
        /// <param name="OriginRange">Range where we need to remove the cell flags.</param>
        internal void RemoveFlag(PatternHelper Fonts, RequestBase StyledCache, TXlsCellRange OriginRange)
        {
            // A null range means the whole sheet, so every statement drops all its flags rather
            // than only those in a range.
            if (OriginRange == null)
            {
                CloseOver(Fonts, StyledCache);
            }
            else
            {
                ProcessWrite(Fonts, StyledCache, OriginRange);
            }		
        }

        private void CloseOver(PatternHelper PathResolver, RequestBase Cache)
        {
            // The count is read once before the loop; the items called here are not expected to
            // add to or remove from this list.
            int TxPos = TypeInstance;
            for (int t = 0; t < TxPos; t++)
            {
                T Instructions = this[t];
                Instructions.GetCodeBlocks(PathResolver, Cache);
            }
        }

        private void ProcessWrite(PatternHelper Fonts, RequestBase StyledCache, TXlsCellRange ProcessRange)
        {
            int TxPos = TypeInstance;
            for (int t = 0; t < TxPos; t++)
            {
                T Instructions = this[t];
                Instructions.OnMouseDown(Fonts, StyledCache, ProcessRange);
            }
        }

        /// <summary>
        /// Total record size of all lock statement in this list.
        /// </summary>
        /// <param name="LocksRange">Range where we need the lock size. Can be null.</param>
        /// <returns>The record size of all statements.</returns>
        internal long AccessibleRule(TXlsCellRange LocksRange)
		{
			// A null range means the size of every statement, not of those in a range.
			if (LocksRange == null) return TextSize();
            return OnEnter1(LocksRange);
		}

        /// <summary>
        /// Total record size of all lock statement in this list.
        /// </summary>
        /// <returns>The record size of all statements.</returns>
        private long TextSize()
        {
            // The sum is a long so that adding many record sizes cannot overflow an int; an empty
            // list gives 0.
            long Result = 0;     
            int TxPos = TypeInstance;
            for (int t = 0; t < TxPos; t++)
            {
                T Instructions = this[t];
                Result += Instructions.TraceMessage();
            }
            return Result;
        }

        /// <summary>
        /// Total record size of all lock statement in this list that fall inside or intersects <paramref name="OnlyInCRange"/>.
        /// </summary>
        /// <param name="OnlyInCRange">Range where we need the lock size.</param>
        /// <returns>The record size of all statements.</returns>
        private long OnEnter1(TXlsCellRange OnlyInCRange)
        {
            long Result = 0;
            int TxPos = TypeInstance;
            for (int t = 0; t < TxPos; t++)
            {
                T Instructions = this[t];
                Result += Instructions.PrintNode(OnlyInCRange);
            }
            return Result;
        }

        internal void TestNameUnique(TXlsCellRange OriginAxis, int RightRange, int CairoColor, int EscapesInsensitive, int GroupByIndexes, TRangeCopyMode ReadData, TFlxInsertMode SeasonOfDate, ErrorContext TheErrorInfo)
        {
            // The change mark is set before the loop, so it is set even when the list is empty.
            EmptyEdit = 1;
            int TxPos = TypeInstance;
            for (int t = 0; t < TxPos; t++)
            {
                T Instructions = this[t];
                Instructions.AddMimeType(OriginAxis, RightRange, CairoColor, EscapesInsensitive, GroupByIndexes, ReadData, SeasonOfDate, TheErrorInfo);
            }
        }

        /// <summary>
        /// Moves a range columns and rows.
        /// </summary>
        /// <param name="ColumnLabel">Colunms and rows that moved.</param>
        internal void ParseDateTime(CsvColumn ColumnLabel)
        {
            // Unlike the insert and copy method, this one does not set the change mark.
            int TxPos = TypeInstance;
            for (int t = 0; t < TxPos; t++)
            {
                T Instructions = this[t];
                Instructions.ToRatio(ColumnLabel);
            }		
        }
    }
}
