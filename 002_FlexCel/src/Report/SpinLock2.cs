/*
 * A FormatCell node carrying an HttpFile, created through BindThenBy, which only forwards to the
 * constructor. Its ToLineRange hands the HttpFile to EmitMoveNext on RootModule.Global when that
 * is set, as DateTimeParser does with TmpPath, then runs the base evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region BindThenBy
    internal class SpinLock2 : ProcSym32
	{
		internal HttpFile BlockSucc;

		internal SpinLock2(string InternalId, TOneCellValue PageLocation, HttpFile Endpoint): base(InternalId, TValueType.FormatCell, -1)
		{
			BlockSucc = Endpoint;
		}

		internal static SpinLock2 BindThenBy(string JoinKeyword, TOneCellValue HoistedVariant, HttpFile TabCount)
		{
			return new SpinLock2(JoinKeyword, HoistedVariant, TabCount);
		}


		#region Overrides
		protected override void ToLineRange(int ShowEmails, int Megaphone, int SelectedIndex, int IdeTokenCache, RootModule NextSibling)
		{
			if (NextSibling.Global != null) NextSibling.Global.EmitMoveNext(BlockSucc);
			base.ToLineRange(ShowEmails, Megaphone, SelectedIndex, IdeTokenCache, NextSibling);
		}
		#endregion
	}
	#endregion
}
