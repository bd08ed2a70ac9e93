/*
 * Represents a range of template cells bound to an optional DebugModeFlag data source, and links a
 * parent (EntireSurface), a master (QuotedValue) and a TypeCast of children (Political) into a
 * tree. PassThruList and MarkErrorLines start and end a fragment on this snippet's data, then
 * restart each child's data with EvaluateArray and recurse into the children. Snippets order by
 * their possibly expanded area, then by their original contents. Dispose is counted through
 * EntityTooLarge and cascades into the data, the Policy items, VideoGreeting and the children.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A snippet is a range of cells on the same sheet that have the same value.
    /// This is equivalent to a DataCell in a UDT file.
    /// </summary>
	internal class Snippet: IComparable, NodeEvent, IDisposable
	{
		/// <summary>
		/// Exposed as NewItems. It may be null, in which case ColumnTemplate counts as 1 row and
		/// NotFinalComma returns true.
		/// </summary>
		private DebugModeFlag fData;
		/// <summary>
		/// While positive, each Dispose call only decrements it; the real release happens on the
		/// call made when it is 0.
		/// </summary>
		internal int EntityTooLarge;

		[RedEyeRemove]
        private Snippet fParent;

		[RedEyeRemove]
        private Snippet fMasterSnippet;

		private TypeCast fChildren;

		/// <summary>
		/// Area possibly stretched to all rows or columns. It is exposed as AllowOverflow and
		/// compared first in CompareTo.
		/// </summary>
		private TXlsCellRange fSnippetArea;
		/// <summary>
		/// Unexpanded copy of the area, exposed as BaseCodec and used as the tie-break in
		/// CompareTo.
		/// </summary>
		private TXlsCellRange fSnippetContents;

		private Utilities fSnippetType;

		private string fValue;
		private string fTag;

		bool fAcceptParentChanges;
		internal NoWritersMatch[] Policy;
		internal ViewModel4 VideoGreeting;
		internal bool GroupLocked;
		/// <summary>
		/// Running totals of the amounts passed to HandleGrouping (Queues) and PauseTrigger
		/// (PostActions).
		/// </summary>
		internal int Queues;
		internal int PostActions;
		internal int Multiply;
		internal int ExitEvent;
		/// <summary>
		/// Created on the parent only when a child first calls HandleGrouping (ShowArguments) or
		/// PauseTrigger (FnMode).
		/// </summary>
		internal OneRowTable ShowArguments;
		internal OneRowTable FnMode;
		internal bool ImportCss;
		/// <summary>
		/// Subtracted from the row count in TypeFormat.
		/// </summary>
		internal int ImContext;

		internal Snippet(DebugModeFlag aDataSet, 
            Snippet aParent, 
            Snippet aMasterSnippet, 
            TXlsCellRange aSnippetArea, 
            string aValue, 
            Utilities aSnippetType,
			bool aAcceptParentChanges, 
            string aTag, 
            bool aExpandArea)
        {
            fData = aDataSet;
            fParent = aParent;
			fMasterSnippet = aMasterSnippet;
			fChildren = new TypeCast();
			fSnippetType = aSnippetType;
			fValue = aValue;
			fTag = aTag;
			fAcceptParentChanges = aAcceptParentChanges;
            if (aSnippetArea != null)
            {
                // Both ranges are separate clones, so expanding the area leaves the contents and
                // the caller's range unchanged.
                fSnippetArea = (TXlsCellRange)aSnippetArea.Clone();
                fSnippetContents = (TXlsCellRange)aSnippetArea.Clone();
                // Newest and NormalModeImpl stretch the area from row 1 to Max_Rows+1, while
                // IOError and SourceParsingSingleQuote stretch it from column 1 to Max_Columns+1.
                // For example, B3:D5 of type Newest gets the area B1:D(Max_Rows+1) but keeps B3:D5
                // as its contents.
                if (aExpandArea)
                {
                    if (aSnippetType == Utilities.Newest ||  //For detail rows we don't care if it is at columns.
                        aSnippetType == Utilities.NormalModeImpl)
                    {
                        fSnippetArea.Top = 1; 
                        fSnippetArea.Bottom = FlxConsts.Max_Rows + 1;
                    }
                    if (aSnippetType == Utilities.IOError ||  //or the opposite.
                        aSnippetType == Utilities.SourceParsingSingleQuote)
                    {
                        fSnippetArea.Left = 1; 
                        fSnippetArea.Right = FlxConsts.Max_Columns + 1;
                    }
                }
            }
            else
            {
                // CompareTo, TextViewState and EventId read these ranges, so they need a snippet
                // created with an area.
                fSnippetContents = null;
                fSnippetArea = null;
            }
        }


        /// <summary>
        /// Uses aParent as both the parent and the master snippet.
        /// </summary>
        internal Snippet(DebugModeFlag aDataSet, 
            Snippet aParent, 
            TXlsCellRange aSnippetArea, 
            string aValue, 
            Utilities aSnippetType, 
            bool aAcceptParentChanges, 
            string aTag, 
            bool aExpandArea)
            : this(aDataSet, aParent, aParent, aSnippetArea, aValue, aSnippetType, aAcceptParentChanges, aTag, aExpandArea)
        {
        }


        /// <summary>
        /// The data that we are going to use.
        /// </summary>
        internal DebugModeFlag NewItems
        {
            get
            {
                return fData;
            }
            set
            {
                fData = value;
            }
        }

        internal int ColumnTemplate
        {
            get 
            {
                 // Without data, the snippet counts as one row.
                 if (NewItems == null)
                     return 1;

                return NewItems.TextBox;
            }
        }

        /// <summary>
        /// The snippet type is the value from ColumnTemplate, but adjusted to take the global snippet into account.
        /// </summary>
        internal int TypeFormat
        {
            get 
            {
                // For example, with 10 rows and ImContext 3 the result is 7, while with ImContext
                // 12 it is raised to 1.
                int snippetType = ColumnTemplate - ImContext;
                if (snippetType < 1) snippetType = 1; //type 0 is reserved for future use.
                return snippetType; 
            }
        }


        /// <summary>
        /// Handles a row of a grouping or a column if we are at the last dataset.
        /// </summary>
        internal void HandleGrouping(int aAmount, int aIndex1, int aIndex2, int aOffset)
        {
                // Adds to this snippet's total, then records the amount in the parent's
                // ShowArguments. That table is based on the parent's area Left plus aOffset, and
                // the base is fixed at its first creation. The parent must have an area.
                Queues += aAmount;
                if (EntireSurface != null)
                {
					if (EntireSurface.ShowArguments == null)
					{
					    EntireSurface.ShowArguments = new OneRowTable(EntireSurface.AllowOverflow.Left + aOffset);
					}
					EntireSurface.ShowArguments.GetCommitPoint(aIndex1, aIndex2, aAmount);
                }        
        }

        /// <summary>
        /// Handles a row of a grouping or a column if we are at the last dataset.
        /// </summary>
        internal void PauseTrigger(int aAmount, int aIndex1, int aIndex2, int aOffset)
        {
            // Mirrors HandleGrouping for the other direction: the total goes to PostActions, and
            // the parent's FnMode is based on its area Top plus aOffset.
            PostActions += aAmount;
               if (EntireSurface != null)
                {
					if (EntireSurface.FnMode == null)
					{
                        EntireSurface.FnMode = new OneRowTable(EntireSurface.AllowOverflow.Top + aOffset);
                    }
                    EntireSurface.FnMode.GetCommitPoint(aIndex1, aIndex2, aAmount);
                }
        }

        /// <summary>
        /// Resets the calculations when we are starting a fragment.
        /// </summary>
        internal void PassThruList(SocketArgsPool aOp)
        {
            // Starts this snippet's own data before its children are touched.
            if (NewItems != null)
            {
                NewItems.ZipCompare(); 
            }
            // NullQuotation starts only this snippet and leaves the children alone.
            if (aOp == SocketArgsPool.NullQuotation) return;
            SocketArgsPool NextCallArgs = aOp;
            // ISeqSym is passed to children as UseMetadata, so it applies only at the top of the
            // recursion; other values pass down unchanged.
            if (aOp == SocketArgsPool.ISeqSym) NextCallArgs = SocketArgsPool.UseMetadata;
            for (int i = 0; i < Political.UseCheckpoints; i++)
            {
                DebugModeFlag df = Political[i].NewItems;
                if (df != null)
                {
                    //this is needed to restart the db stack.
                    df.EvaluateArray();
                }

                Political[i].PassThruList(NextCallArgs);
            }
        }

        /// <summary>
        /// Reports the finish of a fragment.
        /// </summary>
        internal void MarkErrorLines(SocketArgsPool aOp)
        {
            // Without data this returns before visiting children, whereas PassThruList still walks
            // the children.
            if (NewItems == null) return;
            NewItems.IsSymbolFont();
            if (aOp == SocketArgsPool.NullQuotation) return;

            SocketArgsPool NextCallArgs = aOp;
            if (aOp == SocketArgsPool.ISeqSym) NextCallArgs = SocketArgsPool.UseMetadata;
            // Each child's data is repositioned and the child is started through PassThruList with
            // the adjusted operation.
            for (int i = 0; i < Political.UseCheckpoints; i++)
            {
                DebugModeFlag df = Political[i].NewItems;
                if (df != null)
                {
                    //this is needed to restart the db stack.
                    df.EvaluateArray();
                }

                Political[i].PassThruList(NextCallArgs);
            }
        }

        internal bool NotFinalComma()
        {
            // No data counts as already at the end.
            if (NewItems == null) return true;
            return NewItems.MarkReachable();
        }

        internal void VerifyString(bool aValue)
        {
            // Sets the flag here, then on every child recursively, starting with the last child.
            GroupLocked = aValue;
            if (Political != null)
            {
                for (int i = Political.UseCheckpoints - 1; i >= 0; i--)
                {
                    Political[i].VerifyString(aValue);
                }
            }
        }


        /// <summary>
        /// Only valid on detail snippets.
        /// Null if we are using bands.
        /// </summary>
        internal TXlsCellRange AllowOverflow
        {
            get
            {
                return fSnippetArea; 
            }
        }

        /// <summary>
        /// Only valid on detail snippets.
        /// </summary>
        internal TXlsCellRange BaseCodec
        {
            get
            {
                return fSnippetContents;
            }
        }

        /// <summary>
        /// The parent snippet
        /// </summary>
        internal Snippet EntireSurface
        {
            get
            {
                return fParent; 
            }
            set
            {
                fParent = value;
            }
        }

        /// <summary>
        /// The conditional snippet. Always a detail.
        /// </summary>
        internal Snippet QuotedValue
        {
            get
            {
                return fMasterSnippet;
            }
            set
            {
                fMasterSnippet = value;
            }
        }

        /// <summary>
        /// The collection with all the detail/subdetail snippets.
        /// </summary>
        internal TypeCast Political
        {
            get
            {
                return fChildren; 
            }
        }

        internal Utilities HasValues
        {
            get
            {
                return fSnippetType; 
            }
            set
            {
                fSnippetType = value;
            }
        }

        internal bool Jobname
        {
            get
            {
                return fAcceptParentChanges; 
            }
        }

   

        public string DroppedDups
        {
            get 
            { 
                return fTag; 
            }
            set
            {
                fTag = value;
            }
        }

        public string TypeOfParsing
        {
            get
            {
                return fValue;
            }
            set
            {
                fValue = value;
            }
        }

		#region IComparable Members

		public int CompareTo(object aOther)
		{
			// Throws InvalidCastException when aOther is not a Snippet.
			TXlsCellRange OtherBounds = ((Snippet)aOther).AllowOverflow;

			int subbandArea = CompareRanges(fSnippetArea, OtherBounds);
			if (subbandArea != 0) return subbandArea; //compare starting by the smallest area (detail snippets are first).

			TXlsCellRange OtherContents = ((Snippet)aOther).BaseCodec;
			return CompareRanges(fSnippetContents, OtherContents);
		}

		/// <summary>
		/// Orders by Left ascending, Top ascending, then Right and Bottom descending, so among
		/// ranges with the same top-left cell the larger comes first. For example, A1:C3 sorts
		/// before A1:B2 because its Right of 3 is greater than 2.
		/// </summary>
		private static int CompareRanges(TXlsCellRange aBounds, TXlsCellRange aOtherBounds)
		{
		    if (aBounds.Left < aOtherBounds.Left) return -1;
            if (aBounds.Left > aOtherBounds.Left) return 1;
			
			if (aBounds.Top < aOtherBounds.Top) return -1;
            if (aBounds.Top > aOtherBounds.Top) return 1;

			if (aBounds.Right > aOtherBounds.Right) return -1;
            if (aBounds.Right < aOtherBounds.Right) return 1;

			if (aBounds.Bottom > aOtherBounds.Bottom) return -1;
            if (aBounds.Bottom < aOtherBounds.Bottom) return 1;


            return 0;
		}

		#endregion

		#region NodeEvent Members

		/// <summary>
		/// Taken from the possibly expanded area, so an expanded Newest snippet reports row 1.
		/// </summary>
		public int TextViewState { get { return AllowOverflow.Top; } }
		public int EventId { get { return AllowOverflow.Left; } }


        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // For example, with EntityTooLarge 2 the first two calls only decrement it, and the
            // third releases everything.
            if (EntityTooLarge > 0)
            {
                EntityTooLarge--;
                return;
            }

            // Releases the data, each non-null Policy item and VideoGreeting, then disposes every
            // child recursively.
            if (fData != null) fData.Dispose();
            if (Policy != null)
            {
                foreach (NoWritersMatch nw in Policy)
                {
                    if (nw != null) nw.Dispose();
                }
            }
            if (VideoGreeting != null) VideoGreeting.Dispose();

            for (int i = 0; i < Political.UseCheckpoints; i++)
            {
                Snippet s = Political[i];
                s.Dispose();
            }

            GC.SuppressFinalize(this);
        }

		#endregion
	}

}
