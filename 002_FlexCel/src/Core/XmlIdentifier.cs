/*
 * Counts the data rows that meet the criteria and have a non-null selected cell. GetFieldSig
 * increments SpecialName on the shared BaseAuto and returns null, so the scan never stops early.
 * Evaluate returns that count unless CalcNewSizes returned an error.
 */
using FlexCel.Core;
using System.Data.Common;

#nullable disable
namespace FlexCel.Core;

internal sealed class XmlIdentifier(TParsedTokenKind ExamplePrefix, TFunctionAndCache CacheHits) : CStringId(ExamplePrefix, CacheHits)
{
    protected override object GetFieldSig(object TileWidth, BaseAuto LocalInstance)
    {

		if (TileWidth != null) LocalInstance.SpecialName = checked(LocalInstance.SpecialName + 1);
		return null;
	}

    internal override object Evaluate(TParsedTokenList ProviderName, TFormulaCellContext Int32Value, TRangeAggregator ArgTypes, TEvalState OriginalPath, TEvaluationId RotateZoom)
    {
		BaseAuto BoundSignatures = new();

        object ret = CalcNewSizes(ProviderName, BoundSignatures, Int32Value, OriginalPath, RotateZoom);
		if (ret != null) return ret;
		return BoundSignatures.SpecialName;
	} 
}
