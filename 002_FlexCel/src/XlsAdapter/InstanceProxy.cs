/*
 * Abstract type with no state that only declares seven members a subclass must supply.
 * Router2.Close3 returns its instances, and StackFrameNode returns a TXlsxReader as one.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.XlsAdapter
{
	internal abstract class InstanceProxy
	{
		internal abstract void GetValueText(FlexCel.Core.TObjectProperties s);
		internal abstract void GetStoryboard(TThemeRecord b, bool addedValues);
		internal abstract TSheetPageSetup ConsAddsAtEnd();
		internal abstract void OnCanceled(TSheet b, int withIndex, string withDescription, SparkleBackend b_workSmartAdj);
		internal abstract void CopyToEvents(TDxfList b);
		internal abstract void AddPolicies(TCustomTableStyleList p, int extreme);
		internal abstract FlexCel.Core.ClientType OnToolRemoved();
	}
}
