/*
 * Turns a shape-properties object into an object-properties record and hands it, with the other
 * arguments, to RawImports.TryCacheChunk. When the shape has no AsBytes yet but carries
 * ShapeGeometry XML text, that text is parsed first (root element shapeGeom, then prstGeom or
 * custGeom). The result of RuntimeOS.IsValidEmail is then stored into the caller's AsBytes.
 */
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class StringHeap
	{
		internal virtual void TestOneSecond(FlexCel.Core.ExcelFile UnsafeToken, int RealMethodName, FlexCel.Core.TShapeProperties SourceFilePath, SettingsObject SpecialVersion)
		{
			if (SourceFilePath == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties");
			if (SourceFilePath.ShapeOptions == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties.ShapeOptions");

			var Clone = new FlexCel.Core.TObjectProperties(SourceFilePath.Anchor.Dec(), SourceFilePath.ShapeName);

			// Parsing runs only while AsBytes is still null, so a shape that already has AsBytes
			// keeps it and its ShapeGeometry text is not read.
			if (SourceFilePath.AsBytes == null && !string.IsNullOrEmpty(SourceFilePath.ShapeGeometry))
			{
                using (var AreaMax = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(SourceFilePath.ShapeGeometry)))
                {
                    using (var XmlHelper = TraceLog.TagType(AreaMax, false))
                    {
                        XmlHelper.BinaryWrite();
                        string NodeName = XmlHelper.EnqueueCall();
                        string PropertyKey = string.Empty;

                        if (NodeName != "shapeGeom") FlxMessages.ThrowException(FlxErr.InvalidShapeGeomXML, NodeName);
                        XmlHelper.BinaryWrite();
                        // Only prstGeom supplies PropertyKey, taken from its prst attribute;
                        // custGeom keeps the empty key, and any other element name reports
                        // InvalidShapeGeomXML2.
                        switch (XmlHelper.EnqueueCall())
                        {
                            case "prstGeom":
                                PropertyKey = XmlHelper.AsAttachment("prst");
                                break;

                            case "custGeom":
                                break;

                            default:
                                FlxMessages.ThrowException(FlxErr.InvalidShapeGeomXML2, XmlHelper.EnqueueCall());
                                break;
                        }
                        var Router = new RuntimeOS(XmlHelper);

                        SourceFilePath.AsBytes = Router.IsValidEmail(PropertyKey);
                    }
                }
			}

			// Nested refers to the caller's object itself, including the AsBytes just filled in.
			Clone.Nested = SourceFilePath;
			Clone.Credentials = SourceFilePath.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
			Clone.FText = SourceFilePath.Text;

			RawImports.TryCacheChunk(UnsafeToken, this, RealMethodName, Clone, SpecialVersion, false, null);
		}
	}
}
