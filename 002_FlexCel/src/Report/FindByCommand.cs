/*
 * Row tag that shows, hides, autofits or sets the height of the row being filled. SetCreated picks
 * the action from WordFromBlank and then runs the base behaviour. The row is SubClassMaps + 1 +
 * SampleSize, which turns a zero-based position plus offset into a one-based sheet row. Heights
 * are multiplied by 20 because the sheet takes them in twentieths of a point.
 */
using System;
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Report
{
/// <summary>
/// Sets the RowHeight or SetRowHidden
/// </summary>
internal class FindByCommand : MyThing
{
	internal FindByCommand(string InstanceType, TOneCellValue ToPath, TRichString[] ScanAndOrder, ExcelFile OnlyInC, NewInitialize PreviousChar, LastfmBase MarkMap, FlexCelReport ContextInfo)
		: base(InstanceType, ToPath, TValueType.RowHeight, ScanAndOrder, OnlyInC, PreviousChar, MarkMap, ContextInfo)
	{
	}

	protected override void SetCreated(int SubClassMaps, int Renderers, int SampleSize, int CurrentLayer, ByLengthHasher TagSets)
	{
		if (TagSets.Starting != null)
		{
			switch (WordFromBlank(SubClassMaps, Renderers, SampleSize, CurrentLayer))
			{
				case HttpCompleted.ViewData:
					TagSets.Starting.SetRowHidden(SubClassMaps + 1 + SampleSize, false);
					break;

				case HttpCompleted.EnvVar1Value:
					TagSets.Starting.SetRowHidden(SubClassMaps + 1 + SampleSize, true);
					break;

				case HttpCompleted.DefaultShown:
					// The merged bounds of the tag cell are looked up once and cached in
					// ClassPattern for later rows.
					if (ClassPattern == null)ClassPattern = TagSets.Starting.CellMergedBounds(SubClassMaps + 1, Renderers + 1);
					// A merge spanning more than one row is flagged so that autofit can share the
					// height across the merged rows.
					bool MultiRow = ClassPattern.RowCount > 1;

					double Height, MaxHeight;
					FromHexChar(SubClassMaps, Renderers, SampleSize, CurrentLayer, out Height, out MaxHeight);

					// We are using a float, then rounding to int. Since internally the autofit works with floats, this way we will have more accuracy.
					TagSets.Starting.MarkRowForAutofit(SubClassMaps + 1 + SampleSize, true, PointIsVertex(SubClassMaps, Renderers, SampleSize, CurrentLayer), SortAscending(SubClassMaps, Renderers, SampleSize, CurrentLayer), (int)Math.Round(Height * 20), (int)Math.Round(MaxHeight * 20), MultiRow);
					// Marking a row for autofit switches the global setting away from its default
					// LastMessages value, so the sheet is autofitted; any other value is left as
					// it is.
					if (TagSets.PixDock != null && TagSets.PixDock.Ldsfld == GenericReader.LastMessages)
					{
						TagSets.PixDock.Ldsfld = GenericReader.MinorVersion;
					}
					break;

				default:
					// A fixed height, for example 15 points, becomes 300.
					TagSets.Starting.SetRowHeight(SubClassMaps + 1 + SampleSize, (int)Math.Round(TestUpdate(SubClassMaps, Renderers, SampleSize, CurrentLayer) * 20));
					break;
			}		
		}
		// The base call comes last, so TimesTriggered is cleared only after the helpers above have
		// used the evaluated value.
		base.SetCreated(SubClassMaps, Renderers, SampleSize, CurrentLayer, TagSets);
	}
}}
