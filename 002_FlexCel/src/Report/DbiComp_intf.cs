using System;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{

    #region EnumValues
    /// <summary>
    /// A cached data view together with its current row and the key values it was last filtered
    /// with.
    /// </summary>
    internal class EnumValues : IDisposable
    {
        internal DataView CompilePathVar;
        internal DataRowView SignOutCalled;
        internal object[] Runnable;

        internal EnumValues(DataView FooDependency)
        {
            CompilePathVar = FooDependency;
        }

        /// <summary>
        /// Compares the stored key values with Version2, element by element. Null entries only
        /// match null entries. The result is false when no keys are stored, when Version2 is null,
        /// or when the lengths differ.
        /// </summary>
        internal bool StringReverse(object[] Version2)
        {
            if (Runnable == null) return false;
            if (Version2 == null || Runnable.Length != Version2.Length) return false;
            for (int i = 0; i < Runnable.Length; i++)
            {
                if (Runnable[i] == null)
                {
                    if (Version2[i] != null) return false;
                }
                else
                {
                    if (!Runnable[i].Equals(Version2[i])) return false;
                }
            }
            return true;
        }


        #region IDisposable Members

        public void Dispose()
        {
            if (CompilePathVar != null) CompilePathVar.Dispose();
            //The DataRowView is not disposed here: when the view points to a database query,
            //the query may not close if the user did not do so in the same code it created the ReportSource.
            CompilePathVar = null;

            // Disposal sets the view to null, so calling Dispose again is harmless.
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
    /// <summary>
    /// Cached views by name. Lookups ignore case and use ordinal comparison.
    /// </summary>
    internal sealed class GoogleClient : Dictionary<string, EnumValues>
    {
        public GoogleClient() : base(StringComparer.OrdinalIgnoreCase) { }
    }
    #endregion

}
