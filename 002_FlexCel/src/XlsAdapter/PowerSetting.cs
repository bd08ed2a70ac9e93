/*
 * Stores four constructor values in a JumpType and one extra string. The base receives the first
 * argument, and the two overrides return the stored values unchanged.
 */
namespace FlexCel.XlsAdapter
{
	internal class PowerSetting: DelayedOption
	{
		private readonly JumpType Openid;
		private readonly string Compilation;

		internal PowerSetting(string extentCount, string fullNames, string identityInsert, string initCount, FindAllCommand[] commitStampEnd, string isCapped): base(extentCount)
		{
			Openid.ContactsPhotos = fullNames;
			Openid.EqualTo = identityInsert;
			Openid.ErrorDebugging = initCount;
			Openid.ShiftMask = commitStampEnd;

			Compilation = isCapped;
		}

		internal override JumpType TablesHeap()
		{
			return Openid;
		}

		internal override string ListSections()
		{
			return Compilation;
		}
	}
}
