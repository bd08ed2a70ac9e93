/*
 * Autofit settings with defaults of factor 1, keep flag true and merged mode on last cell;
 * Choice.SetCreated overwrites the same fields on PixDock.
 */
using FlexCel.Core;

namespace FlexCel.Report
{		
///<summary> for autofit </summary>
internal class BsonCreatorMap
{
	internal GenericReader Ldsfld;
	internal double AdditionRole;
	internal int NoRepeat;
	internal bool LineFeed;
	internal TAutofitMerged HoverLogic;

	internal BsonCreatorMap()
	{
		Ldsfld = GenericReader.LastMessages;
		AdditionRole = 1;
		LineFeed = true;
		HoverLogic = TAutofitMerged.OnLastCell;
	}
}
}
