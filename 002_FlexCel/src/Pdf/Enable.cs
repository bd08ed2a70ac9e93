/*
 * Keeps a table of MachineKey40 entries that Recall creates fresh, dropping any earlier ones;
 * entries are read by position or found by matching FdPrivateScope against a SimpleJob1 value.
 */
namespace FlexCel.Pdf
{
	internal class Enable
	{
		private MachineKey40[] IsSingleLine;

		public int ErrorReason
        {
            get
            {
                if (IsSingleLine == null) return 0;
                return IsSingleLine.Length;
            }
        }
        
        internal void Recall(int ViewDispatcher)
        {
            IsSingleLine = new MachineKey40[ViewDispatcher];
            for (int i = 0; i < ViewDispatcher; i++)
            {
                IsSingleLine[i]=new MachineKey40();
            }
        }

        public MachineKey40 this[int FilterString]
        {
            get
            {
                    return IsSingleLine[FilterString];
            }
        }

        /// <summary>
        /// Linear search where the first matching entry wins; null means no match or no table yet.
        /// </summary>
        public ushort[] LoadBaml(SimpleJob1 MarkMap)
        {
            for (int i = 0; i < ErrorReason; i++)
            {
                if ((int)IsSingleLine[i].FdPrivateScope == (int)MarkMap) return IsSingleLine[i].MsftPersonData;
            }
            return null;
        }

    }
}
