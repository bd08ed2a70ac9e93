/*
 * An OAuthToken subclass whose byte body DirtyBaseText holds one string from offset 0, read and
 * written through WrappedNode. Its GetProfile forwards to the base only when the WriteAccess flag
 * is clear in the given AMapEntry.
 */
namespace FlexCel.XlsAdapter
{
	internal class ElementMatch: OAuthToken
	{
		internal ElementMatch(int FaqBlank, byte[] LocalInstance, DebuggerObject SourceBarValue):base(FaqBlank, LocalInstance, SourceBarValue)
		{
		}

		internal string WrappedNode
		{
			get
			{
				string result = string.Empty;
				HomeModule.TestTake(true, DirtyBaseText, 0, false, 0, out result, out long oldText);
				return result;
			}
			set
			{
				string text = ((value == null) ? string.Empty : value);
				// Null becomes empty, and longer text is cut to 31 characters, so a 40-character
				// value keeps only its first 31.
				if (text.Length > 31)
				{
					text = text.Substring(0, 31);
				}

				BatchSample viewItem = new BatchSample(PdbScope.VboxInputSpin, text, null, false);
				viewItem.IsSwitchMode(DirtyBaseText, 0);
				// Fills every byte after the encoded string with 32, so a shorter value leaves
				// none of an older, longer value behind.
				for (int i = viewItem.GetHandleType(); i < DirtyBaseText.Length; i++)
				{
					DirtyBaseText[i] = 32;
				}
			}
		}

		internal override void GetProfile(MessageOpcode LinkedId, AMapEntry CustomProperty, int MaxMessageSize)
		{
			if ((CustomProperty.InDoubleQuote & FlexCel.Core.TExcludedRecords.WriteAccess) == 0)
			{
				base.GetProfile(LinkedId, CustomProperty, MaxMessageSize);
			}
		}
	}
}
