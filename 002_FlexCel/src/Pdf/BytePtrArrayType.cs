/*
 * CommandC holds a fixed-size array of CorTokenType; SendGet fills every slot with a fresh
 * instance, so the indexer returns a non-null item for any index in range.
 */
namespace FlexCel.Pdf
{
	internal class CommandC
	{
		private CorTokenType[] DeviceName;

		internal void SendGet(int Jobgroup)
		{
			DeviceName = new CorTokenType[Jobgroup];
			for (int i = 0; i < DeviceName.Length; i++)
			{
				DeviceName[i] = new CorTokenType();
			}
		}


		public CorTokenType this[int UploadDate]
		{
			get
			{
                // Throws if SendGet has not run or the index is out of range.
                return DeviceName[UploadDate];
			}
		}
	}

	internal class CorTokenType
	{
		public uint VerFEBuild;
		internal ushort WriterField;

		private ushort[] CallerMask;
		internal void LookupLabel(ushort[] GrandChild)
		{
            // Stores the caller's array reference, not a copy.
            CallerMask = GrandChild;
		}
	}
}
