/*
 * A ProcSym32 node of value type DeleteRange that keeps a DataBuilder. When ToLineRange runs and
 * the RootModule has a ClassKeyword, it passes that builder to ApplyToAll and then runs the base
 * evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region ArraySpecifier
    internal class ArraySpecifier: ProcSym32
	{
		internal DataBuilder NoOverwrite;
        internal ArraySpecifier(string NextTableName, TOneCellValue NullableGuid, DataBuilder ExpirationTime)
			: base(NextTableName, TValueType.DeleteRange, -1)
		{
			NoOverwrite = ExpirationTime;
		}

		#region Overrides
		protected override void ToLineRange(int InlineCssFiles, int TextResource, int BodyString, int CaseLabels, RootModule RegisterText)
		{
			if (RegisterText.ClassKeyword != null) 
			{
				RegisterText.ClassKeyword.ApplyToAll(NoOverwrite);
			}
			base.ToLineRange(InlineCssFiles, TextResource, BodyString, CaseLabels, RegisterText);
		}
		#endregion
	}
	#endregion
}
