/*
 * A node holding three RevisionClass lookups, each set by its own method, and a two-level jagged
 * array of LogDelegate records. The jagged array is built outer array first with IsMono, then each
 * row with GetUsingScope. GetScriptSite then creates a fresh record at one position and stores
 * three ushort arrays and a HelpBuilder array in it.
 */
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal class ServiceImage1 : AssetFinder
    {
        RevisionClass ReadLong;
        RevisionClass JtSquare;
        RevisionClass ColumnBucket;

        LogDelegate[][] FrameFunc;


        internal void OneTimeCommand(RevisionClass DebuggerCore)
        {
            ReadLong = DebuggerCore;
        }
        internal void GetAction(RevisionClass RangeStop)
        {
            JtSquare = RangeStop;
        }
        internal void IsEnum(RevisionClass RawContent)
        {
            ColumnBucket = RawContent;
        }

        internal void IsMono(int IterationCount)
        {
            FrameFunc = new LogDelegate[IterationCount][];
        }
        internal void GetUsingScope(int ErrorSubcode, int AllSchedulers)
        {
            FrameFunc[ErrorSubcode] = new LogDelegate[AllSchedulers];
        }
        internal void GetScriptSite(int TaggerFactory, int ThreadPoolType, ushort[] PostField, ushort[] MyProperty, ushort[] InLock, HelpBuilder[] CanSplit)
        {
            // Any record already at that position is replaced, not updated. The arrays are stored
            // by reference, so later edits by the caller show through.
            FrameFunc[TaggerFactory][ThreadPoolType] = new LogDelegate();
            FrameFunc[TaggerFactory][ThreadPoolType].ForceDescr = PostField;
            FrameFunc[TaggerFactory][ThreadPoolType].IgnoreCase = MyProperty;
            FrameFunc[TaggerFactory][ThreadPoolType].LocalSettings = InLock;
            FrameFunc[TaggerFactory][ThreadPoolType].DarkCyan = CanSplit;
        }

    }
}
