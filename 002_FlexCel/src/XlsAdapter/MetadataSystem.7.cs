/*
 * Passes a shape description from a TShapeProperties value to ImContext.WriteChars. After checking
 * the properties and their ShapeOptions for null, it parses ShapeGeometry XML into Bookmarks when
 * Bookmarks is empty. It then copies the anchor, name, hyperlink, text and print flag into a
 * TObjectProperties.
 */
using FlexCel.Core;
using System.Text;
using System.IO;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class MetadataSystem
	{
        internal virtual void ListTemplates(ExcelFile ShouldIgnore, int DoubleN, TShapeProperties Disallow, ImportExpr IsWin32)
        {
            if (Disallow == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties");
            if (Disallow.ShapeOptions == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties.ShapeOptions");

			TObjectProperties objectProperties = new TObjectProperties(Disallow.Anchor.Dec(), Disallow.ShapeName);

            // Parsing runs only when no Bookmarks are set and geometry text exists; the result is
            // stored on the caller's object, so a later call with the same object skips this
            // block.
            if (Disallow.Bookmarks == null && !string.IsNullOrEmpty(Disallow.ShapeGeometry))
            {
                using (MemoryStream mso = new MemoryStream(Encoding.UTF8.GetBytes(Disallow.ShapeGeometry)))
                using (PortableServer ss = PortableServer.StopWatching(mso, false))
                {

                    ss.GetBlobImpl();
                    string slash = ss.CallReset();
                    string key = "";
                    // The root element must be shapeGeom; any other name goes to
                    // FlxMessages.ThrowException with InvalidShapeGeomXML.
                    if (slash != "shapeGeom") FlxMessages.ThrowException(FlxErr.InvalidShapeGeomXML, slash);
                    ss.GetBlobImpl();
                    // custGeom leaves key empty, prstGeom takes key from its prst attribute, and
                    // any other element name is reported with InvalidShapeGeomXML2.
                    switch (ss.CallReset())
                    {
                        case "custGeom":
                            break;
                        case "prstGeom":
                            key = ss.NoCycle("prst");
                            break;
                        default:
                            FlxMessages.ThrowException(FlxErr.InvalidShapeGeomXML2, ss.CallReset());
                            break;
                    }
                    MapObservable fff = new MapObservable(ss);

                    Disallow.Bookmarks = fff.AssertData(key);
                }
            }


			objectProperties.LuisActions = Disallow;
            objectProperties.LoggingName = Disallow.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
			objectProperties.Hruler.RightMargin = Disallow.Text;

			objectProperties.Print = Disallow.Print;

            this.ImContext.WriteChars(ShouldIgnore, this, DoubleN, objectProperties, IsWin32, false, null);

        }
	}
}
