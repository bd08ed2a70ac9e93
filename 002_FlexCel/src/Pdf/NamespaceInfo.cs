using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
/// <summary>
/// Writes marked-content operators for tagged content.
/// </summary>
internal static class NamespaceInfo
{
internal static void EvalAssign(ValueMapping IsFinal, string ServicePath, int WhiteSpaceText, string TotalIndexSize)
{
	DataElement.MergeStatus(IsFinal, "/" + ServicePath);
	// A property dictionary is always written, so BDC has its operand; it holds an MCID (a value
	// of 0 or more) and extra properties when given.
	SetValueReport.Display(IsFinal);
	if (WhiteSpaceText >= 0 || !string.IsNullOrEmpty(TotalIndexSize))
	{
		if (WhiteSpaceText >= 0)
		{
			DataElement.MergeStatus(IsFinal, AfterPipeline.DeleteObject(TPdfToken.MCIDName));
			DataElement.MergeStatus(IsFinal, " ");
			DataElement.MergeStatus(IsFinal, WhiteSpaceText.ToString(CultureInfo.InvariantCulture));
		}

		if (!string.IsNullOrEmpty(TotalIndexSize))
		{
			// Extra properties are written as given, with no separator added.
			DataElement.MergeStatus(IsFinal, TotalIndexSize);
		}
	}

	SetValueReport.FromEvent(IsFinal);

	DataElement.IsRunningOnMac(IsFinal, AfterPipeline.DeleteObject(TPdfToken.CommandBDC));
}

   internal static void CountedWrap(ValueMapping MessageBuilder)
		{
         DataElement.IsRunningOnMac(MessageBuilder, AfterPipeline.DeleteObject(TPdfToken.CommandEMC));
		}

}
}
