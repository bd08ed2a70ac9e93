/*
 * Writes one page's dictionary, stored under the page's DoFlowAnalysis key. It emits Type, Parent,
 * Contents and MediaBox, then Annots and StructParents when they apply, and closes the dictionary.
 * The content stream's position is handled in between and may advance Mapped1.
 */
namespace FlexCel.Pdf
{
	internal static class ParseMaster
	{
		internal static void TestEnumFlags(JsonArray DefaultLocator, int ToolbarOrder, CSharp779 Duration, CloudQueue SchedulerName, MetaDataImport RequestCount, int SupportsMeta, int RequestId, ref int Mapped1)
		{
			MySpecificDto.StoreKey(RequestCount, DefaultLocator, Duration.DoFlowAnalysis);

			RegexReader.FindType(DefaultLocator);
			RegexReader.TestMapIdField(DefaultLocator, TPdfToken.TypeName, TPdfToken.PageName);
			RegexReader.EventEntry(DefaultLocator, TPdfToken.ParentName, MySpecificDto.EntireBuffer(ToolbarOrder));
			RegexReader.EventEntry(DefaultLocator, TPdfToken.ContentsName, MySpecificDto.EntireBuffer(Duration.NextInLML.Strategy));
			// Width and height are scaled by 72/100, so a stored width of 850 becomes 612.
			RegexReader.EventEntry(DefaultLocator, TPdfToken.MediaBoxName, TPdfToken.OpenArray.GetLine() + "0 0 " + (Duration.NextInLML.Macro.Width * 72d / 100d).CommitAsync() + " " + (Duration.NextInLML.Macro.Height * 72d / 100d).CommitAsync() + TPdfToken.CloseArray.GetLine());
			// Annots is written only when IntBasic returns true for this page index and page
			// count.
			if (Duration.SignOutCalled.IntBasic(SchedulerName, SupportsMeta, RequestId))
			{
				RegexReader.EventEntry(DefaultLocator, TPdfToken.AnnotsName, Duration.SignOutCalled.EndRemoval(DefaultLocator, RequestCount, SchedulerName, SupportsMeta, RequestId));
			}
			Duration.Content.CreateIfNeeded(DefaultLocator, RequestCount, ref Mapped1);
			// RequestStream stays -1 unless RegSym.PostConvention assigned one, so StructParents
			// is left out otherwise.
			if (Duration.RequestStream >= 0)
				RegexReader.IsTimeIncluded(DefaultLocator, TPdfToken.StructParentsName, Duration.RequestStream);

			RegexReader.DefineConstant(DefaultLocator);

			MySpecificDto.NeedsDummy(DefaultLocator);
		}
	}
}
