/*
 * Writes the markers of PDF indirect objects and references to them. CreateAsync starts an object
 * and TestFindModulo ends it. Both branch on DataStream.Longitude, so a matching pair of calls
 * must see the same value. BitXor writes a reference for an object number, and TriggerFired
 * returns that same text as a string.
 */
using System.Text;
using System.Data;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal static class ZoomTool
    {
        #region Tools
        #region Convivial.cs (Tool)
        public static void CreateAsync(SimpleMessage Xref, PortFinder DataStream, int ObjId)
        {
            // When Longitude is set, the object goes to Issue56 and is registered through
            // NotFullLine, and no header is written here; otherwise Xref.GeoNear is called with
            // the stream before the Obj header is written.
            if (DataStream.Longitude)
            {
                DataStream.Issue56(Xref, ObjId);
                Xref.NotFullLine(ObjId, DataStream.ToMessage(Xref), DataStream.DesiredWidth);
            }
            else
            {
                Xref.GeoNear(ObjId, DataStream);

                _FILETIME.FromExpression(DataStream, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), ObjId));
            }
        }

        public static void TestFindModulo(PortFinder DataStream)
        {
            if (DataStream.Longitude) return;
            _FILETIME.FromExpression(DataStream, TPdfTokens.GetString(TPdfToken.EndObj));
        }

        public static void BitXor(PortFinder DataStream, int ObjId)
        {
            _FILETIME.FromExpression(DataStream, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), ObjId));
        }

        public static string TriggerFired(int ObjId)
        {
            return string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), ObjId);
        }
        #endregion
        #endregion
    }
}
