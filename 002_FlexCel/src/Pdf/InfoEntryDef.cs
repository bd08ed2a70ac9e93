/*
 * Declares a node holding two ConfigOption lookups, a function array and a three-level jagged
 * expression array. It also declares the abstract ConfigOption contract from a ushort key to an
 * int, and LinqTypeHelper, which answers that contract from sorted ranges.
 */
using System;

namespace FlexCel.Pdf
{
    internal class StubQueryPager : GraphVizNode
	{
		public ConfigOption RetryAfter;

		public ConfigOption Fields;

        private RedFunction[] FlagOverride;
        private TheVarExpr[][][] EnumKeyword;
        /// <summary>
        /// The jagged array is built top-down before JsonBody can store an item: ConsoleOutTest
        /// first, then AddAlias for each first index, then IsErrorHandled for each pair. A skipped
        /// level leaves a null.
        /// </summary>
        internal void ConsoleOutTest(int Warnings)
        {
            EnumKeyword = new TheVarExpr[Warnings][][];
        }
        internal void AddAlias(int SerializerType, int AverageRating)
        {
            EnumKeyword[SerializerType] = new TheVarExpr[AverageRating][];
        }
        internal void IsErrorHandled(int ServerVariable, int DefaultVisible, int RestCMD)
        {
            EnumKeyword[ServerVariable][DefaultVisible] = new TheVarExpr[RestCMD];
        }
        internal void JsonBody(int OriginalObject, int NumberOfYields, int MagicDate, TheVarExpr AllowOverflow)
        {
            EnumKeyword[OriginalObject][NumberOfYields][MagicDate] = AllowOverflow;
        }

        /// <summary>
        /// Keeps the caller's array itself, not a copy.
        /// </summary>
        internal void ComputeDt(RedFunction[] GitRepoRoot)
        {
            FlagOverride = GitRepoRoot;
        }
    }

	internal abstract class ConfigOption
    {
#region Methods
        public abstract int DoInserts(ushort PingWindow);
#endregion
    }
    internal class LinqTypeHelper : ConfigOption
    {
        StreamAccess[] Recipient;
        public void ToBsonDocument(int Capped)
        {
            Recipient = new StreamAccess[Capped];
        }
        public override int DoInserts(ushort CopyMerged)
        {
            // The probe has both bounds set to the key, and Recipient must be sorted for
            // SymbolProvider.RoundTrip. A miss gives -1. A hit adds the key's distance from the
            // entry's Person to its Binding, so Person 65, Binding 3 and key 67 give 5.
            StreamAccess v = new StreamAccess(CopyMerged, CopyMerged, 0);

            int index = Array.BinarySearch(Recipient, v, SymbolProvider.RoundTrip);
            if (index < 0) return -1;
            return Recipient[index].Binding + CopyMerged - Recipient[index].Person;
        }
        internal void RemoveCapacity(int AFloat, ushort FastModInsert, ushort BottomFrames, ushort Reviews)
        {
            Recipient[AFloat] = new StreamAccess(FastModInsert, BottomFrames, Reviews);
        }
    }
}
