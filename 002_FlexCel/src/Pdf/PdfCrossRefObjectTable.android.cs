/*
 * Base for objects written under a cached id: OnInlineString takes the id from VerifyToken on
 * first use, and SetVersionInfo and IsTimeIncluded open and close the object's content.
 */
namespace FlexCel.Pdf
{
	internal abstract class QueryCommand : ReplayStorage
	{
		private int FastDecode = -1;

		internal QueryCommand()
		{
		}

		internal virtual int OnInlineString(SimpleObjectC ByStream, ArraySeq_bool IsInDesignTool, bool HasOverloads)
		{
			// With HasOverloads set, it returns -1 and no id is reserved.
			if (HasOverloads) return -1;
			if (FastDecode < 0) FastDecode = IsInDesignTool.VerifyToken();
			return FastDecode;
		}

		protected void SetVersionInfo(SimpleObjectC PaddingBottom, ArraySeq_bool FindNews)
		{
			// Uses the cached id, which is still -1 unless OnInlineString ran first.
			CV_fldattr.SetIsChecked(FindNews, PaddingBottom, FastDecode);
			ReplayStorage.InferWithType(PaddingBottom);
		}

		protected static void IsTimeIncluded(SimpleObjectC UserService, ArraySeq_bool BinaryValue)
		{
			ReplayStorage.ForwardEmail(UserService);
			CV_fldattr.TestBookmark(UserService);
		}

		internal virtual void OnSeatAssigned(SimpleObjectC LockStatement)
		{
		}

		internal abstract void EvalAssign(SimpleObjectC AppInfo, ArraySeq_bool LastWarning, FakePolicy1 CountChanged);
	}
}
