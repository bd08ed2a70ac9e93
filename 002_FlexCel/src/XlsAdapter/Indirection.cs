/*
 * Snapshots a workbook's document properties into plain fields. ProcessDefault fetches each
 * property by id through GetRegisterSet and turns it into text with ValueToText. The created,
 * last-saved and last-printed values are kept only when they are DateTime values and otherwise
 * stay null. ProcessDefault never assigns the boolean fields, so they are false in the object it
 * returns.
 */
using System;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class Indirection
{
	public string UnlockedValue = "";

	public string ResolveResults = "";

	public string LeakDetector = "";

	public DateTime? MarkLocalA;

	public string LastValueSent = "";

	public DateTime? FnDo18;

	public string CallCache = "";

	public string Synchronous = "";

	public string UniqueChains = "";

	public string OffParent = "";

	public DateTime? TheModel;

	public string TcpEnvelope = "";

	public bool FNaked;

	public string LightResource = "";

	public bool Method1;

	public bool Alteration;

	public string TokenList = "";

	public bool MetricsName;

	internal static Indirection ProcessDefault(ExcelFile workbook)
	{
		Indirection indirection = new Indirection();
		indirection.UnlockedValue = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.Category));
		indirection.ResolveResults = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.Status));
		indirection.LeakDetector = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.Author));
		indirection.LastValueSent = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.LastSavedBy));
		// IsValType both tests and unboxes, so a last-printed value that is not a DateTime leaves
		// TheModel null rather than holding a default date.
		if (FlxUtils.IsValType<DateTime>(workbook.GetRegisterSet(TPropertyId.LastPrinted), out var result))
		{
			indirection.TheModel = result;
		}
		indirection.CallCache = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.Comments));
		indirection.Synchronous = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.Keywords));
		indirection.UniqueChains = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.RevisionNumber));
		indirection.OffParent = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.Subject));
		indirection.TcpEnvelope = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.Title));
		if (FlxUtils.IsValType<DateTime>(workbook.GetRegisterSet(TPropertyId.CreateTimeDate), out var result2))
		{
			indirection.MarkLocalA = result2;
		}
		if (FlxUtils.IsValType<DateTime>(workbook.GetRegisterSet(TPropertyId.LastSavedTimeDate), out var result3))
		{
			indirection.FnDo18 = result3;
		}
		indirection.LightResource = FlexCel.Core.ReactiveList.ValueToText(workbook.GetRegisterSet(TPropertyId.Version));
		// The creating application is read once and converted only when present, so a null
		// property leaves TokenList at its initial empty string.
		object registerSet = workbook.GetRegisterSet(TPropertyId.NameOfCreatingApplication);
		if (registerSet != null)
		{
			indirection.TokenList = FlexCel.Core.ReactiveList.ValueToText(registerSet);
		}
		return indirection;
	}
}
