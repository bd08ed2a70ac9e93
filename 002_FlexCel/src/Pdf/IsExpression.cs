/*
 * Writes the dictionary for one page. The entries are Type /Page, a Parent reference to the pages
 * node, a Contents reference from Divide.SaveContext, and a MediaBox scaled from
 * Divide.NestedFamily. Annots, resources, StructParents and Tabs are added when they apply.
 * NaiveUriRouter.ApplyBinding calls this once per page, in page order, and shares Intent across
 * the calls.
 */
using System.Text;

namespace FlexCel.Pdf
{
	internal static class IsExpression
	{
		internal static void IntSpecGroups(CronTrigger SequentialId, int RunCount, ThreadScope SubTenantName, LeafFriendFcn ButtonText, DropModel ZoomComboBox, int Param2, int AppDomains, ref int Intent)
		{
			FakeProducer.MaxLinesTest(ZoomComboBox, SequentialId, SubTenantName.FixedToken);

			Topics.LoadResource(SequentialId);

			Topics.GetNamedValue(SequentialId, TPdfToken.TypeName, TPdfToken.PageName);
			Topics.LoadDefault(SequentialId, TPdfToken.ParentName, FakeProducer.OnProcessExit(RunCount));
			Topics.LoadDefault(SequentialId, TPdfToken.ContentsName, FakeProducer.OnProcessExit(SubTenantName.Divide.SaveContext));
			// Width and height are multiplied by 72/100, so a width of 850 becomes 612. The box
			// always starts at 0 0.
			Topics.LoadDefault(SequentialId, TPdfToken.MediaBoxName, TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " 
				+ RandomClass.GetResultsAs(SubTenantName.Divide.NestedFamily.Width * 72d / 100d) + " "
				+ RandomClass.GetResultsAs(SubTenantName.Divide.NestedFamily.Height * 72d / 100d) + TPdfTokens.GetString(TPdfToken.CloseArray));
			// Param2 is the zero-based page index and AppDomains the page count, so Annots is
			// written only when ReplaceTrigger reports something for this page.
			if (SubTenantName.Start.ReplaceTrigger(ButtonText, Param2, AppDomains))
				Topics.LoadDefault(SequentialId, TPdfToken.AnnotsName, SubTenantName.Start.VerifyArgument(SequentialId, ZoomComboBox, ButtonText, Param2, AppDomains));

			SubTenantName.IsDistinct.GetMethodSpec(SequentialId, ZoomComboBox, ref Intent);

			// NameEscaped stays -1 unless NaiveUriRouter.BytesToHex numbered this page, so an
			// untouched page gets no StructParents entry.
			if (SubTenantName.NameEscaped >= 0)
			{
				Topics.DoBothEdges(SequentialId, TPdfToken.StructParentsName, SubTenantName.NameEscaped);
			}

			if (SequentialId.Permanent != AppDomainPermanent.None)
			{
				Topics.LoadDefault(SequentialId, TPdfToken.TabsName, "/S");
			}
			Topics.GetLogger(SequentialId);
			FakeProducer.GetMvid(SequentialId);
		}
	}
}
