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
	// A property dictionary is written only when there is an MCID (a value of 0 or more) or extra
	// properties. Otherwise the tag goes straight to BDC.
	if (WhiteSpaceText >= 0 || !string.IsNullOrEmpty(TotalIndexSize))
	{
		SetValueReport.Display(IsFinal);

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

	if (WhiteSpaceText >= 0 || !string.IsNullOrEmpty(TotalIndexSize))
	{
		SetValueReport.FromEvent(IsFinal);
	}

	DataElement.IsRunningOnMac(IsFinal, AfterPipeline.DeleteObject(TPdfToken.CommandBDC));
}

   internal static void CountedWrap(ValueMapping MessageBuilder)
		{
         DataElement.IsRunningOnMac(MessageBuilder, AfterPipeline.DeleteObject(TPdfToken.CommandEMC));
		}

}
}
