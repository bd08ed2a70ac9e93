using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Contains routines to output a list of operations.
    /// </summary>
    internal class SettingList
    {
        private readonly List<CommonUtils> Operations;

        internal SettingList()
        {
            Operations = new List<CommonUtils>();
        }

        internal int RequestResults
        {
            get { return Operations.Count; }
        }

        /// <summary>
        /// Returns the string that will be output to the pdf document
        /// </summary>
        /// <param name="Font">The base font the operations are applied to.</param>
        /// <param name="FontInfo">Used to access font information.</param>
        /// <param name="Simple">If <c>true</c>, the result is output uncompressed (without the TJ operator array).</param>
        /// <returns></returns>
        internal string AsByteArray(AsyncAction Font, Return FontInfo, bool Simple)
        {
            StringBuilder Result = new StringBuilder();
            int RequestCount = RequestResults;
            for (int i = 0; i < RequestCount; i++)
            {

                int op = Operations[i].TestUtc(Font, FontInfo, Simple);

                // Negative codes are skipped, so an empty or uncompressed operation adds neither
                // text nor a separator.
                if (op >= 0) //This operation may be a font change with no text, so we don't add it.
                {

                    if (Result.Length > 0) Result.Append(" ");
                    Result.Append(FadeInFunction.CommitChanges(op));
                }
            }

            // Returns an empty string instead of an empty "[]" array when nothing was written.
            if (Result.Length == 0)
                return string.Empty;

            // In uncompressed mode the values are written without the enclosing array brackets.
            if (Simple)
                return Result.ToString();


            return TPdfTokens.GetString(TPdfToken.OpenArray) + Result.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
        }

        internal void PrependTime(AsyncAction Font, Return FontInfo, ControllerBase Target)
        {
            int RequestCount = RequestResults;
            for (int i = 0; i < RequestCount; i++)
            {
                Operations[i].PreCommit(Font, FontInfo, Target);
            }
        }

        internal void TestAndGtLt(AsyncAction Font)
        {
            int RequestCount = RequestResults;
            for (int i = 0; i < RequestCount; i++)
            {
                Operations[i].ParseInt32(Font);
            }
        }

        internal void TestPushAll(CommonUtils Operation)
        {
            Operations.Add(Operation);
        }

        internal bool ScheduleExpire()
        {
            foreach (CommonUtils Op in Operations)
            {
                if (Op is SymbolWriter) return true;
            }
            return false;
        }

        /// <summary>
        /// Uses only the first SymbolWriter found, and returns -1 when there is none.
        /// </summary>
        internal int ItemQuestion3(AsyncAction Font, Return FontInfo)
        {
            foreach (CommonUtils Op in Operations)
            {
                SymbolWriter Ini = Op as SymbolWriter;
                if (Ini != null) return Ini.GetHandler(Font, FontInfo);
            }
            return -1;
        }
    }
}
