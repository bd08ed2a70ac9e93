using System;
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Report
{
    /// <summary>
    /// Variable table keyed by name, ignoring case. Enumeration yields only the names.
    /// </summary>
    internal class UIUtilities: IEnumerable<string>
    {
	    Dictionary< string /* VarName */ , BreakStatement /* Value */ > SizeOf;

        internal UIUtilities()
        {
            SizeOf = new Dictionary<string,BreakStatement>(StringComparer.OrdinalIgnoreCase);
        }

        internal void MiLightRed()
        {
            SizeOf.Clear();
        }

        internal void CtorGoodUri(string IsCharSetAuto, BreakStatement Tooltip)
        {
            // Setting a name that is already present replaces its value and adds no duplicate.
            SizeOf[IsCharSetAuto] = Tooltip;
        }

        /// <summary>
        /// Gets a parameter value.
        /// </summary>
		/// <param name="IsDecrement">Name of the parameter.</param>
		internal BreakStatement this[string IsDecrement]
        {
            get
            {
				BreakStatement M = null;
				// An unknown name returns null rather than throwing.
				if (SizeOf.TryGetValue(IsDecrement, out M)) return M;
            
                return null;
            }
        }

        #region IEnumerable<string> Members

        /// <summary>
        /// Returns an IEnumerator that can be used to iterate through the list.
        /// </summary>
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
			return SizeOf.Keys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members


        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
			return SizeOf.Keys.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Gets the number of variables in this list.
        /// </summary>
        internal int GridFileInfo
        {
            get { return SizeOf.Count; }
        }
    }
}
