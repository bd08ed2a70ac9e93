namespace FlexCel.Pdf
{
	/// <summary>
	/// Helper class for common tasks in pdf creation
	/// </summary>
	internal class HashedSet : HostControl
	{
		#region Pdf Dictionary Helpers
		public static void ComposeEmail(OptionType ZoomCollection)
		{
			HostControl.EncodeTypeName(ZoomCollection,ParserState.IsDelegate(TPdfToken.StartDictionary));
		}

		public static void SetFieldProps(OptionType MinimumItems)
		{
			HostControl.ReadToken(MinimumItems,ParserState.IsDelegate(TPdfToken.EndDictionary));
		}

		/// <summary>
		/// Key and value are joined by one space. The value is written as given, so callers must
		/// format numbers with the invariant culture.
		/// </summary>
		public static void ScalePoint(OptionType RandomGuid, TPdfToken IsXrds, string NewImageWidth)
		{
			HostControl.EncodeTypeName(RandomGuid,ParserState.IsDelegate(IsXrds) + " " + NewImageWidth);
		}

		public static void ParseGuid(OptionType Property3, TPdfToken UniqueId, string IntRange)
		{
			// No space is written between the key and the opening string token. The text goes
			// through ResolveIn, not the plain token writer.
			HostControl.EncodeTypeName(Property3, ParserState.IsDelegate(UniqueId) + ParserState.IsDelegate(TPdfToken.OpenString));
			HostControl.ResolveIn(Property3,IntRange);
			HostControl.EncodeTypeName(Property3, ParserState.IsDelegate(TPdfToken.CloseString));
		}

		public static void DoEdge2(OptionType IsSparse, TPdfToken BeginLine, int FailureReason)
		{
			ScalePoint(IsSparse, BeginLine, ServiceBuilder.WriteBuffer(FailureReason));
		}

		internal static void DownloadItem(OptionType AutoReload, TPdfToken SupportsMeta, TPdfToken HasLoadError)
		{
			string result = ParserState.IsDelegate(SupportsMeta);

			
			string val = ParserState.IsDelegate(HasLoadError);
			//No / in name
			if (val[0] != '/') result += " ";  
			
			HostControl.EncodeTypeName(AutoReload, result + val);
		}
		#endregion
	}

}
