using System;
using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report

{
internal class QueuedHandler: StuffView
{
	internal QueuedHandler(string ReadMode, TOneCellValue DataUri, TRichString[] SourceBarValue) : base(ReadMode, DataUri, TValueType.ColumnWidth, SourceBarValue)
    {
	}
protected override void ForWriter(int ServerTimeout, int NewListName, int Responses, int Encodings, AdoOptions IsNestedFamily)
{
	if (IsNestedFamily.LastPublished != null)
	{
		switch (CommitPosition)
		{
			case DomainBase.CchBuffer:
				IsNestedFamily.LastPublished.SetColHidden(NewListName + 1 + Encodings, false);
				break;
			case DomainBase.MaxStage:
				IsNestedFamily.LastPublished.SetColHidden(NewListName + 1 + Encodings, true);
				break;
			case DomainBase.BeginColumn:
				GuessType(IsNestedFamily.LastPublished);
				if (InvalidSecond == null) InvalidSecond = IsNestedFamily.LastPublished.CellMergedBounds(ServerTimeout + 1, NewListName + 1);
				bool isMerged = InvalidSecond.ColCount > 1;

				IsNestedFamily.LastPublished.MarkColForAutofit(NewListName + 1 + Encodings, true, ChunkUpper, InEquality, (int)Math.Round(Stamps * 256), (int)Math.Round(FavoriteSites * 256), isMerged);
				if (IsNestedFamily.AChain != null && IsNestedFamily.AChain.RightParen == 0)
				    IsNestedFamily.AChain.RightParen = AzureAD.ArgNamesCache;
				break;
			default:
				IsNestedFamily.LastPublished.SetColWidth(NewListName + 1 + Encodings, (int)Math.Round(ChunkUpper * 256));
				break;
		}
	}
	base.ForWriter(ServerTimeout, NewListName, Responses, Encodings, IsNestedFamily);
}
}
}
