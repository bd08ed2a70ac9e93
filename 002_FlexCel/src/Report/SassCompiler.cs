/*
 * Inserts a vertical page break in the output sheet when evaluated, and then runs the base
 * evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class SassCompiler: FuncBuilder
	{
		internal SassCompiler(string AccessorAdd, TOneCellValue CssClass)
            : base(AccessorAdd, TValueType.VPageBreak, -1)
		{
		}

		protected override void MyMethod(int ServerCount, int RegisterValue, int MemberMapping, int CommitStampEnd, XmlFoldStart NewPassword)
		{
			if (NewPassword.SwitchSection != null)
				NewPassword.SwitchSection.InsertVPageBreak(RegisterValue + 1+CommitStampEnd, true);

			base.MyMethod(ServerCount, RegisterValue, MemberMapping, CommitStampEnd, NewPassword);
		}
	}
}
