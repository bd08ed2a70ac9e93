/*
 * Writes the shared string table part when the string list is not empty, registering its content
 * type and a relationship from the workbook before writing the sst element with its counts and
 * entries.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal partial class ModelBind
	{
		internal void EnqueuWorkItem()
		{
			// An empty string list leaves out the part and its relationship.
			if (ToolItem.Addresses.NullableEnum == 0) return;

			IsConverting.HasOverrides(MockPipelines.IsAggregate.ToString(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml");
            IsConverting.ClearBundles(MockPipelines.Param.ToString(), UserIdProperty.WindowState);
			bool HasSender = false;
			uint CollClass;
			IEnumerator<LabelSym32> CondPool;
			LabelSym32[] CalcContext;
			ToolItem.Addresses.TestUnaryMinus(HasSender, out CollClass, out CondPool, out CalcContext);

			IsConverting.CloseAsync("sst", false);
			// count comes from TestUnaryMinus and may differ from uniqueCount, the number of
			// entries.
			IsConverting.AddSourceFile("count", CollClass);
			IsConverting.ClassStart("uniqueCount", ToolItem.Addresses.NullableEnum);
			OneTimeCommand(CondPool, CalcContext);
			IsConverting.PrepareCommand();
		}
	}
}
