/*
 * Applies tables of rules across a MailService sequence. FireMethod turns each LeafVBClass block
 * that the MailService exposes into indexes into XrdsPublisher1. Each indexed TypeInfoSpecs then
 * has its NotResponded rules tried at every position a loop visits. Indexed calls AfterStart and
 * picks one of two loops per entry, while CielFixture calls GetJsonText and always uses the second
 * loop. InQualifier only holds a uint and an index array.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
internal class Indexed : FakeTimer
        {
            /// <summary>
            /// Rules run in NotResponded order, and the first one that returns true ends the search
            /// for that position; the loop's advance call then moves on.
            /// </summary>
            internal void ParseOnes(MailService ByteProperty, CloudsEffect ByteValue)
            {
                LeafVBClass[] ParsedModel = ByteProperty.MyString;
                // A null or empty block list does nothing, and a block without an index list is
                // skipped.
                if (ParsedModel == null || ParsedModel.Length == 0) return;
                for (int i = 0; i < ParsedModel.Length; i++)
                {
                    ushort[] extendedList = FireMethod.DequeueBatch(ParsedModel[i]);
                    if (extendedList == null) continue;
                    for (int j = 0; j < extendedList.Length; j++)
                    {
                        var A = XrdsPublisher1[extendedList[j]];
                        // CreateSubList(true) is true only for entries whose MarkerPen is 8; those
                        // entries use the UrlDecode, Quoted2, GetElementName loop instead.
                        if (A.CreateSubList(true))
                        {
                            ByteProperty.UrlDecode();
                            while (ByteProperty.Quoted2())
                            {
                                for (int k = 0; k < A.NotResponded.Length; k++)
                                {
                                    var S = A.NotResponded[k];
                                    // Null slots are skipped; 0 is the starting nesting depth,
                                    // which nested lookups raise and check against SearchTextBox.
                                    if (S != null && S.AfterStart(ByteProperty, XrdsPublisher1, 0, ByteValue, A.CurrentCall)) break;
                                }
                                ByteProperty.GetElementName();
                            }
                        }
                        else
                        {
                            ByteProperty.WriteConsole();
                            while (ByteProperty.Test1760())
                            {

                                for (int k = 0; k < A.NotResponded.Length; k++)
                                {
                                    var S = A.NotResponded[k];
                                    if (S != null && S.AfterStart(ByteProperty, XrdsPublisher1, 0, ByteValue, A.CurrentCall)) break;
                                }
                                ByteProperty.ServerStatus();
                            }
                        }
                    }
                }
            }
        }

internal class CielFixture : FakeTimer
        {
                    /// <summary>
                    /// Walks the blocks the same way as ParseOnes, but over ContainerType;
                    /// RemoteEndPoint and InsertSQL pass unchanged to every rule.
                    /// </summary>
                    internal void TestEnUs(MailService SpanColor, int[] RemoteEndPoint, int InsertSQL, CloudsEffect JustAInt32)
            {
                LeafVBClass[] blocks = SpanColor.ContainerType;
                if (blocks == null || blocks.Length == 0) return;

                foreach (LeafVBClass pblock in blocks)
                {
                    ushort[] suppList = FireMethod.DequeueBatch(pblock);
                    if (suppList == null) continue;

                    foreach (ushort suppBlock in suppList)
                    {
                        SpanColor.WriteConsole();
                        while (SpanColor.Test1760())
                        {
                            var cid = XrdsPublisher1[suppBlock];
                            foreach (var gdef in cid.NotResponded) if (gdef != null && gdef.GetJsonText(SpanColor, XrdsPublisher1, 0, RemoteEndPoint, InsertSQL, JustAInt32, cid.CurrentCall)) break;

                            SpanColor.ServerStatus();
                        }
                    }
                }
            }
        }

internal class InQualifier
    {
            #region Private Variables
        internal uint Arglist;
        internal ushort[] FNoName; 
        #endregion

        /// <summary>
        /// Keeps the caller's array itself, not a copy.
        /// </summary>
        internal void Log4JXmlTest(ushort[] Relatives) => FNoName = Relatives;
            }

}
