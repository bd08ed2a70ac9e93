/*
 * Writes the dictionary and keyword that open a PDF stream, and the tokens that close it.
 * FromJsonBytes and EndInvoke fill in null defaults and pass on to ComputeDt. ComputeDt writes the
 * dictionary start, the length key with the reference from ZoomTool.BitXor for LengthObjId, any
 * extra entries, the filter entry when compressing, the dictionary end and the stream keyword.
 * GenerateClass is called after the stream data to write a newline and the end-stream token.
 */
using System.Text;
using System.Data;
using FlexCel.Core;
using FlexCel.Pdf;


namespace FlexCel.Pdf
{
    internal static class GoodDest
    {
        #region Tools
        #region Structureless.cs (Tool)
        public static void FromJsonBytes(PortFinder DataStream, int LengthObjId, bool Compress)
        {
            EndInvoke(DataStream, LengthObjId, Compress, null, null);
        }

        public static void EndInvoke(PortFinder DataStream, int LengthObjId, bool Compress, TPdfToken[] Keys, string[] Values)
        {
            ComputeDt(DataStream, LengthObjId, Compress, Keys, Values, null);
        }

        /// <summary>
        /// Keys, Values and, when given, IsString are read at the same index, so Values and
        /// IsString need at least Keys.Length items; a null IsString writes every value raw through
        /// EnumTest.
        /// </summary>
        public static void ComputeDt(PortFinder DataStream, int LengthObjId, bool Compress, TPdfToken[] Keys, string[] Values, bool [] IsString)
        {
            CaseStatement.ResumeJob(DataStream);

            CaseStatement.CharNoCast(DataStream, TPdfTokens.GetString(TPdfToken.LengthName) + " ");
            ZoomTool.BitXor(DataStream, LengthObjId);

            if (Keys != null)
            {
                for (int i = 0; i < Keys.Length; i++)
                {
                    if (IsString == null || !IsString[i])
                        CaseStatement.EnumTest(DataStream, Keys[i], Values[i]);
                    else
                        CaseStatement.InState(DataStream, Keys[i], Values[i]);
                }
            }

            // Only the FlateDecode filter is written, and only when Compress is set; it follows
            // the extra keys and comes before the dictionary end.
            if (Compress) SaveStreamHead(DataStream);
            CaseStatement.ChooseNextTest(DataStream);
            NDCBottomTest(DataStream);
        }

        public static void SaveStreamHead(PortFinder DataStream)
        {
            CaseStatement.JsonInput3(DataStream, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
        }

        public static void NDCBottomTest(PortFinder DataStream)
        {
            CaseStatement.FromExpression(DataStream, TPdfTokens.GetString(TPdfToken.Stream));
        }

        public static void GenerateClass(PortFinder DataStream)
        {
            CaseStatement.CharNoCast(DataStream, TPdfTokens.NewLine);
            CaseStatement.FromExpression(DataStream, TPdfTokens.GetString(TPdfToken.EndStream));
        }
        #endregion

        #endregion
    }
}
