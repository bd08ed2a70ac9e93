/*
 * Writes PDF dictionary syntax through HostControl: opening and closing delimiters, key/value
 * entries and entries whose value is a name token.
 */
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
			HostControl.EncodeTypeName(ZoomCollection,TPdfTokens.GetString(TPdfToken.StartDictionary));
		}

		public static void SetFieldProps(OptionType MinimumItems)
		{
			HostControl.ReadToken(MinimumItems,TPdfTokens.GetString(TPdfToken.EndDictionary));
		}

		public static void ScalePoint(OptionType RandomGuid, TPdfToken IsXrds, string NewImageWidth)
		{
			// Key and value are joined with a single space into one entry.
			HostControl.EncodeTypeName(RandomGuid,TPdfTokens.GetString(IsXrds) + " " + NewImageWidth);
		}

		public static void ParseGuid(OptionType Property3, TPdfToken UniqueId, string IntRange)
		{
			// The value is enclosed between the string open and close tokens and written through
			// ResolveIn, not as a plain token.
			HostControl.EncodeTypeName(Property3, TPdfTokens.GetString(UniqueId) + TPdfTokens.GetString(TPdfToken.OpenString));
			HostControl.ResolveIn(Property3,IntRange);
			HostControl.EncodeTypeName(Property3, TPdfTokens.GetString(TPdfToken.CloseString));
		}

		public static void DoEdge2(OptionType IsSparse, TPdfToken BeginLine, int FailureReason)
		{
			// The integer is first converted to text by ServiceBuilder.WriteBuffer.
			ScalePoint(IsSparse, BeginLine, ServiceBuilder.WriteBuffer(FailureReason));
		}

		internal static void DownloadItem(OptionType AutoReload, TPdfToken SupportsMeta, TPdfToken HasLoadError)
		{
			string result = TPdfTokens.GetString(SupportsMeta);

			
			string val = TPdfTokens.GetString(HasLoadError);
			//No / in name
			if (val[0] != '/') result += " ";  
			
			HostControl.EncodeTypeName(AutoReload, result + val);
		}
		#endregion
	}

}
