/*
 * Abstract base for a template action fixed at one cell of the output sheet. It stores an analysis
 * mode, the cell where the action applies and the cell where its tag was read. VerticalOffset
 * turns that mode into the insert mode used when the action runs. Subclasses do the work in
 * RemoveSection, and SqliteDialect sorts actions by CodeSize and IsSecondary.
 */
#region Using directives


using FlexCel.Core;

#endregion

namespace FlexCel.Report {
#region DoubleParser

	internal abstract class DoubleParser: DeletesEntity
	{
		/// <summary>
		/// row and col set where the action is applied, while tagRow and tagCol keep where the tag
		/// itself sits. FooResolver passes 0 for row and col and fills them in later from the range
		/// it resolves.
		/// </summary>
		internal DoubleParser(AnalysisMode mode, int row, int col, int tagRow, int tagCol)
		{
            this.EndNodeDict = mode;
            this.Overlay = row;
            this.SuperRadix = col;
            this.TypeElement = tagRow;
            this.AcceptHeader = tagCol;
		}

        internal AnalysisMode EndNodeDict;
        protected int Overlay;
        protected int SuperRadix;
        protected int TypeElement;
        protected int AcceptHeader;

        internal TFlxInsertMode VerticalOffset
		{
			get
			{
				// Worked out again on each read. Any mode not listed here, the default case, gives
				// ShiftRowDown.
				switch(this.EndNodeDict)
				{
					case AnalysisMode.IsThis:
						return TFlxInsertMode.ShiftColRight;

					case AnalysisMode.Manual:
						return TFlxInsertMode.ShiftRangeDown;

					case AnalysisMode.DefaultMember:
						return TFlxInsertMode.ShiftRangeRight;
                        
					case AnalysisMode.ContentLoaded:
						return TFlxInsertMode.NoneRight;

					case AnalysisMode.Distance:
						return TFlxInsertMode.NoneDown;

					default: 
						return TFlxInsertMode.ShiftRowDown;
				}
			}
		}


        /// <summary>
        /// offsets moves the stored position to the place it ends up in the output, as
        /// FooResolver.ShowText and StartHost do.
        /// </summary>
        internal abstract void RemoveSection(ExcelFile xls, JoinCondition offsets, LastfmBase loop);

		#region Public

        public int CodeSize
        {
            get { return Overlay; }
        }

        public int IsSecondary
        {
            get { return SuperRadix; }
        }
		#endregion

    }

	#endregion
}
