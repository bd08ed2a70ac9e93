namespace FlexCel.XlsAdapter
{
	internal class JsonController: FeedElement
	{
		#region Constructors

		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal JsonController(int ID, byte[] buff, TFormulaChain ServerInfo):base(ID, buff, ServerInfo)
		{			
		}
		#endregion

		internal int GenderEnum
		{
			get
			{
				// 16-bit value at byte offset 4 of the record data.
				return Calculate(4);
			}
		}
	}
}
