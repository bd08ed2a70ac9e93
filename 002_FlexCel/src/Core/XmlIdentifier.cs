using FlexCel.Core;
using System.Data.Common;

#nullable disable
namespace FlexCel.Core;

internal sealed class XmlIdentifier(Hresult ExamplePrefix, SchemaHelper CacheHits) : MongoCursor(ExamplePrefix, CacheHits)
{
    /// <summary>
    /// Counts non-null field values and always returns null, so every matching row is visited.
    /// </summary>
    protected override object PlusEq(object TileWidth, Int64Enum LocalInstance)
    {

		if (TileWidth != null) LocalInstance.EmptyBuffer = checked(LocalInstance.EmptyBuffer + 1);
		return null;
	}

    internal override object PrimitiveType(TimerData ProviderName, Product Int32Value, GetQuery ArgTypes, SettingsModule OriginalPath, CV_SourceFile RotateZoom)
    {
		Int64Enum BoundSignatures = new();

        // An error from the arguments is returned first; otherwise the count is the result.
        object ret = ValidateSecret(ProviderName, BoundSignatures, Int32Value, OriginalPath, RotateZoom);
		if (ret != null) return ret;
		return BoundSignatures.EmptyBuffer;
	} 
}
