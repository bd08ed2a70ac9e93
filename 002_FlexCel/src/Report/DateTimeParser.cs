/*
 * A FormatRange node holding an HttpFile. During ToLineRange it passes that HttpFile to
 * EmitMoveNext on the RootModule's TmpPath, when one is set, before running the base evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region DateTimeParser
	internal class DateTimeParser: ProcSym32
	{
		internal HttpFile TypeMembers;

		internal DateTimeParser(string A2lProject, TOneCellValue Alias, HttpFile BeneficiaryName): base(A2lProject, TValueType.FormatRange, -1)
		{
			TypeMembers = BeneficiaryName;
		}

		#region Overrides
		protected override void ToLineRange(int FirstType, int IncludeOldId, int OtherJaguarToken, int NamespaceUri, RootModule Genealogy2)
		{
			if (Genealogy2.TmpPath != null) Genealogy2.TmpPath.EmitMoveNext(TypeMembers);
			base.ToLineRange(FirstType, IncludeOldId, OtherJaguarToken, NamespaceUri, Genealogy2);
		}
		#endregion
	}
	#endregion
}
