/*
 * Writes the dictionary that opens a PDF stream: the length, optional extra key/value entries, an
 * optional FlateDecode filter, then the stream keyword. RowSeparator writes the newline and end
 * keyword after the data. EvaluateAsInt and ResolveMember pass null for the parts they omit.
 */
namespace FlexCel.Pdf
{
    internal static class XmlMockAdapter
    {
        public static void EvaluateAsInt(Widget1 MaxValueCount, int HadErrors, bool CreatesType)
        {
            ResolveMember(MaxValueCount, HadErrors, CreatesType, null, null);
        }

        public static void ResolveMember(Widget1 UpdatedTime, int ControllerType, bool CurrentHeader, TPdfToken[] Ignore, string[] FalseStatement)
        {
            PassesSource(UpdatedTime, ControllerType, CurrentHeader, Ignore, FalseStatement, null);
        }

        public static void PassesSource(Widget1 IsShuttingDown, int IdMemberMap, bool CorModule, TPdfToken[] OpenFailed, string[] WriteRole, bool[] Employees)
        {
            OAuthChannel.UpdatePosition(IsShuttingDown);

            LeafEnumerate.TestUsername(IsShuttingDown, TPdfTokens.GetString(TPdfToken.LengthName) + " ");
            IconCache.AllColumns(IsShuttingDown, IdMemberMap);
            if (OpenFailed != null)
            {
                for (int i = 0; i < OpenFailed.Length; i++)
                {
                    // Entries are matched by index, so WriteRole, and Employees when not null,
                    // need at least OpenFailed.Length items. A true Employees[i] writes the value
                    // as a delimited string; otherwise it is written raw.
                    if (Employees == null || !Employees[i])
                    {
                        OAuthChannel.EditSeat(IsShuttingDown, OpenFailed[i], WriteRole[i]);
                    }
                    else
                    {
                        OAuthChannel.LogonUser(IsShuttingDown, OpenFailed[i], WriteRole[i]);
                    }
                }
            }
            // This only declares the filter; no data is compressed here.
            if (CorModule) RedPng(IsShuttingDown);

            OAuthChannel.ShiftByte(IsShuttingDown);
            AssertArgument(IsShuttingDown);
        }

        public static void RedPng(Widget1 ImageLoader)
        {
            OAuthChannel.LoadSettings(ImageLoader, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
        }

        public static void AssertArgument(Widget1 RegularExit)
        {
            LeafEnumerate.VisitChoice(RegularExit, TPdfTokens.GetString(TPdfToken.Stream));
        }

        public static void RowSeparator(Widget1 DataSubtype)
        {
            LeafEnumerate.TestUsername(DataSubtype, TPdfTokens.NewLine);
            LeafEnumerate.VisitChoice(DataSubtype, TPdfTokens.GetString(TPdfToken.EndStream));
        }
    }
}
