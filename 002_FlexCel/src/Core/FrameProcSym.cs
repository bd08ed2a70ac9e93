namespace FlexCel.Core
{
    #region FrameProcSym
    internal struct FrameProcSym
	{
		public int NoEdit;
		public int ConcatString;

		public FrameProcSym(int x, int y)
		{
			NoEdit = x;
			ConcatString = y;
		}

		/// <summary>
		/// A zero field means unset and gives 10; any other value is returned as is.
		/// </summary>
		public int ActiveDocument
		{
			get {return NoEdit == 0? 10: NoEdit;}
		}

		/// <summary>
		/// A zero field means unset and gives 11.
		/// </summary>
		public int CronExpression
		{
            get { return ConcatString == 0 ? 11 : ConcatString; }
        }
	}
    #endregion
}
