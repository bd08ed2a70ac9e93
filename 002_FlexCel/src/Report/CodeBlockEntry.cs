using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// A lock entry
    /// </summary>
    internal class CodeBlockEntry
    {
        internal string[] Gen2ItemsCount;
        internal object ColumnLockName;

        /// <summary>
        /// Creates a new lockentry.
        /// </summary>
        public CodeBlockEntry(string[] IsComImport, object LockObject)
        {
            Gen2ItemsCount = IsComImport;
            ColumnLockName = LockObject;
        }
    }
}
