/*
 * Writes the calc mode as a ushort after calling Diamond(13, 2) on the stream.
 */
namespace FlexCel.XlsAdapter
{
internal class ReplayStream : MARGINS
{
  internal static void CheckVersion(MongoUtils DataStream, FlexCel.Core.TSheetCalcMode CalcMode) {DataStream.Diamond(13,2);DataStream.Extract((ushort)CalcMode);}
}
}
