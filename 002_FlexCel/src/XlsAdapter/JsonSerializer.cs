/*
 * Writes the given value as a ushort after calling Diamond(12, 2) on the stream.
 */
namespace FlexCel.XlsAdapter
{
internal class JsonSerializer : MARGINS
{
  internal static void IncrementTest(MongoUtils DataStream, int Value) {DataStream.Diamond(12,2);DataStream.Extract((ushort)Value);}
}
}
