/*
 * Exposes an array of position-and-name pairs as a two-column state. Column 0 gives the row index,
 * column 1 gives that entry's Name, and any other column gives null.
 */
namespace FlexCel.Report
{
	class LocalMinima: VirtualDataTableState
	{
        private TPositionAndName[] DebugSave;

        public LocalMinima(VirtualDataTable CurrentContent, TPositionAndName[] BirthMonth)
            : base(CurrentContent)
        {
            this.DebugSave = BirthMonth;
        }

		public override int RowCount
		{
            get { return DebugSave.Length; }
		}

		private const int FSequence = 0;
		private const int FSync = 1;

		public override object GetValue(int UsedNamespaces)
		{
			switch (UsedNamespaces)
			{
				case FSequence:
					return Position;
				case FSync:
					return DebugSave[Position].Name;
				default:
					return null;
			}
		}

		/// <summary>
		/// Reads by explicit row rather than the current Position; for example, row 2 and column 1
		/// give the third entry's Name.
		/// </summary>
		public override object GetValue(int RootVisual, int Int32Value)
		{
			switch (Int32Value)
			{
				case FSequence:
					return RootVisual;
				case FSync:
					return DebugSave[RootVisual].Name;
				default:
					return null;
			}
		}

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
    }
}
