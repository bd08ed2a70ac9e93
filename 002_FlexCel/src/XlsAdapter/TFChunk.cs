using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class TFChunk
	{
		/// <summary>
		/// Copies the object and replaces ILVariable with the value returned by
		/// TCodeNameRecord.TryGetOneValue. All other fields are copied memberwise.
		/// </summary>
		public TFChunk GetImage()
		{
			TFChunk a = (TFChunk)MemberwiseClone();
			a.ILVariable = TCodeNameRecord.TryGetOneValue(ILVariable);
			return a;
		}

		internal bool CursorZoomPan;
		internal TCodeNameRecord ILVariable;
		internal int InitIntegrity;
		internal string Syncpoint;
		internal string Nobody;
	}
}
