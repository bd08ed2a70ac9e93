/*
 * Gathers values keyed by resource name, plus several lists that are kept sorted and free of
 * duplicates, and then writes them all through one writer under the resources name token. The add
 * methods only build up state, while ExtractOrderBy reads it, so items should be added before the
 * output call. The caller's object counter is passed through to one of the writers.
 */
namespace FlexCel.Pdf;

using System.Collections.Generic;

internal class KayakRegistry
{
	public void OnScopeChanged(string resourceName, HomeInput value)
	{
		MiniToolStrip[resourceName] = value;
	}

	internal void DefineProperty(TokenHelpers item)
	{
		// A null comparer makes BinarySearch use Comparer<TokenHelpers>.Default, and a
		// non-negative result means an equal item is already present, so nothing is added.
		int index = SnippetWrite.BinarySearch(0, SnippetWrite.Count, item, null);
		// A negative result is the bitwise complement of the insertion point, so -3 means insert
		// at index 2, which keeps the list sorted.
		if (index < 0)
			SnippetWrite.Insert(~index, item);
	}

	internal void ResumeFrom(ScreenFunction item)
	{
		// This uses the same sorted insert as DefineProperty, applied to its own list.
		int index = ErrorOccurred.BinarySearch(0, ErrorOccurred.Count, item, null);
		if (index < 0)
			ErrorOccurred.Insert(~index, item);
	}

	internal void CreateOutput(UserPromptKind item)
	{
		int index = GroupPopup.BinarySearch(0, GroupPopup.Count, item, null);
		if (index < 0)
			GroupPopup.Insert(~index, item);
	}

	internal void WriteRVA(DestItem item)
	{
		int index = Pushr4.BinarySearch(0, Pushr4.Count, item, null);
		if (index < 0)
			Pushr4.Insert(~index, item);
	}

	internal void TestRequired(ClassCast item)
	{
		int index = SnapshotHeader.BinarySearch(0, SnapshotHeader.Count, item, null);
		if (index < 0)
			SnapshotHeader.Insert(~index, item);
	}

	internal void DistinctBy(MouseHover item)
	{
		int index = InlineVar.BinarySearch(0, InlineVar.Count, item, null);
		if (index < 0)
			InlineVar.Insert(~index, item);
	}

	internal void ExtractOrderBy(SecondChrome writer, PopType stream, ref int objectId)
	{
		HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.ResourcesName));
		NLogApiMerger.GetTokenSecret(writer);
		MvxStorePage.WriteModuleTo(writer, stream, MiniToolStrip);
		MvxStorePage.DoDisable(writer, stream, SnippetWrite);
		// objectId is passed by reference, so any change RouteAsync makes to it reaches the
		// caller.
		MvxStorePage.RouteAsync(writer, stream, ErrorOccurred, GroupPopup, Pushr4, ref objectId);
		MvxStorePage.AddToSet(writer, stream, SnapshotHeader);
		NLogApiMerger.AddFieldLayout(writer);
	}
	/// <summary>
	/// Values are stored under their resource name, and the lists below stay in sorted order
	/// through the binary-search inserts.
	/// </summary>
	private readonly VBLexerMemento MiniToolStrip = new VBLexerMemento();
	private readonly List<TokenHelpers> SnippetWrite = new List<TokenHelpers>();
	private readonly List<ScreenFunction> ErrorOccurred = new List<ScreenFunction>();
	private readonly List<UserPromptKind> GroupPopup = new List<UserPromptKind>();
	private readonly List<DestItem> Pushr4 = new List<DestItem>();
	private readonly List<MouseHover> InlineVar = new List<MouseHover>();
	private readonly List<ClassCast> SnapshotHeader = new List<ClassCast>();
}
