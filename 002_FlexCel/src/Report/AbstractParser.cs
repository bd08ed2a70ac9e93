/*
 * Wraps a DataView and an optional cached key array. DivideBySize reports whether a given key
 * array matches the cached one element by element, and Dispose releases the view.
 */
using System;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class AbstractParser: IDisposable
    {
        internal object[] FdStatic;
        internal AbstractParser(DataView aView)
		{
			Expressions=aView;
		}

		internal DataView Expressions;

		internal DataRowView PreviousPolicy;
		
        /// <summary>
        /// Returns true only when FdStatic is set, aKeys has the same length, and each pair is
        /// equal. Two nulls count as equal, so {1, null} matches {1, null} but not {1, 0}.
        /// </summary>
        internal bool DivideBySize(object[] aKeys)
        {
            if (FdStatic == null) return false;
            if (aKeys == null || FdStatic.Length != aKeys.Length) return false;
            for (int i=0; i < FdStatic.Length; i++)
            {
	            if (FdStatic[i] == null)
	            {
		            if (aKeys[i] != null) return false;
	            }
	            else
	            {
		            if (!FdStatic[i].Equals(aKeys[i])) return false;
	            }
            }

            return true;
        }

        ///<summary>
        ///Free all resources allocated by this object
        /// </summary>		
        public void Dispose()
        {
	        if (Expressions != null) Expressions.Dispose();
            // Clearing the field means a second Dispose call skips the view.
            Expressions = null;

            GC.SuppressFinalize(this);
        }
    }
}
