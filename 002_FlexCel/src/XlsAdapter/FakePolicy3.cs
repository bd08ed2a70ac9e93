/*
 * Links a source and a target table style (LoopEnd and FastDecode) with three indices and two
 * KeyUtil values, and exposes properties read through to either style. EnsureIndex moves an entry
 * at a source position into the target's Value4 list.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class FakePolicy3
{
	/// <summary>
	/// A shared empty value: every index is -1 and every reference null.
	/// </summary>
	internal static readonly FakePolicy3 Conditional = new(-1, -1, -1, null, null, (KeyUtil)null, (KeyUtil)null, false);
	internal int NameColumn;
	internal int WidthPattern;
	internal int StatePrep;
	[Borrower]
	internal readonly KeyUtil SetterMethod;
	[Borrower]
	internal KeyUtil InvertColors;
	[Borrower]
	internal SubDest1 InvalidSlug => LoopEnd == null ? null : LoopEnd.MessageCount;

	[Borrower]
	internal SubDest1 IsConditional => FastDecode == null ? null : FastDecode.MessageCount;


	[Borrower]
	internal OutlineEffect CodeString => LoopEnd == null ? null : LoopEnd.NewLineType;


	[Borrower]
	internal OutlineEffect AttemptedValue => FastDecode == null ? CodeString : FastDecode.NewLineType;

	[Borrower]
	internal readonly TCustomTableStyleData LoopEnd;
	[Borrower]
	internal readonly TCustomTableStyleData FastDecode;
	internal readonly bool SWButton;
	/// <summary>
	/// These members all reach through LoopEnd, so they need it to be non-null.
	/// </summary>
	internal TextType ValidationData => LoopEnd.CommandResult;

	[Borrower]
	internal FlexCel.Core.TExcelObjectList FakeDnsEntries;

	internal FakePolicy3(int spaRoom1, int isNotId, int isConstructor, TCustomTableStyleData oldReference, TCustomTableStyleData routePattern, KeyUtil openFailed, KeyUtil isUnmanaged, bool secretKey)
	{
		NameColumn = spaRoom1;
		WidthPattern = isNotId;
		StatePrep = isConstructor;

		LoopEnd = oldReference;
		FastDecode = routePattern;

		SetterMethod = openFailed;
		InvertColors = isUnmanaged;

		SWButton = secretKey;

		FakeDnsEntries = null;
	}

	internal FakePolicy3(int decimal2, int artist, int skipReason, TCustomTableStyleData outerSelector, TCustomTableStyleData selectLambda, GraphVizNode eventHubName, GraphVizNode schemaProvider, bool givenName)
		: this(decimal2, artist, skipReason, outerSelector, selectLambda, (KeyUtil)null, (KeyUtil)null, givenName)
	{
		if (eventHubName != null && artist >= 0) SetterMethod = eventHubName[artist];
		if (schemaProvider != null && skipReason >= 0) InvertColors = schemaProvider[skipReason];
	}

	internal void ExecuteCount() { LoopEnd.CommandResult.FormsAuth(); }

	internal void AddFile() { LoopEnd.CommandResult.GetFilePathFor(); }

	internal void IsSafeFilePath(TextType value) => LoopEnd.CommandResult = value;

	public int EnsureIndex(int pos)
	{
		// Negative positions pass through unchanged, so -1 stays -1.
		if (pos < 0) return pos;
		// When source and target are the same style no conversion is needed and the position stays
		// valid.
		if (FastDecode == LoopEnd) return pos;

        // The entry is converted through TheBuildMethod.SearchWraps with this object before it is
        // given to the target list.
        HtmlHelpers item = (HtmlHelpers)TheBuildMethod.SearchWraps(LoopEnd.Value4[pos], this);

        return FastDecode.Value4.OnAttached(item, out _);
    }
}
