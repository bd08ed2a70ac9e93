/*
 * Collects NoCodec entries and writes them as a bracketed, space-separated list of references,
 * followed by any text the signature engine returns for the given page; DefineConstant forwards
 * writing to each entry in insertion order.
 */
namespace FlexCel.Pdf
{
	internal class StreamInfo
	{
		private System.Collections.Generic.List<NoCodec> GROUPS = new System.Collections.Generic.List<NoCodec>(); 

		internal StreamInfo()
		{
		}

		private int Explain { get { return GROUPS.Count; } }
		
		internal bool GetEventProps(FakeViewEngine StartTags,  int DefaultCursor, int ResponseFlag)
		{
			// A single entry is enough to return true; with no entries, the answer comes from
			// SendBundle on the engine.
			if (Explain > 0) return true;

			return StartTags.SendBundle(DefaultCursor, ResponseFlag);
		}

		internal string CheckBuffer(CommandBinder IsSharedKey, MyFlagsEnum ExpectedUser, FakeViewEngine Northing, int Member4, int TryEnd)
		{
			System.Text.StringBuilder value = new System.Text.StringBuilder();
			int iMax = Explain;
			for (int i = 0; i < iMax; i++) 
			{ 
				int refVal = GROUPS[i].ReadTypeInfo(ExpectedUser);
				if (i > 0) value.Append(" ");
				value.Append(EnumHelper.NotifyWatches(refVal));
			}

			string fieldVal = Northing.IsInstalled(IsSharedKey, ExpectedUser, Member4, TryEnd);
			if (fieldVal.Length > 0)
			{
				value.Append(" ");
				value.Append(fieldVal);
			}

			// No entries and no field text give an empty string, not empty brackets.
			if (value.Length == 0) return string.Empty;

			return NameMatcher.CreateMiniNode(TPdfToken.OpenArray) + value.ToString() + NameMatcher.CreateMiniNode(TPdfToken.CloseArray);
		}

		internal void DefineConstant(CommandBinder ByKeyword, MyFlagsEnum ItemId, Publicize TheBool1)
		{
			int iMax = Explain;
			for (int i = 0; i < iMax; i++) 
			{ 
				GROUPS[i].Process2(ByKeyword, ItemId, TheBool1);
			}
		}

		internal void FindAncestor(NoCodec LocalSettings)
		{
			GROUPS.Add(LocalSettings);
		}

	}
}
