using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Report
{
    /// <summary>
    /// Ordered list of TenantType items. It can be sorted in place with Flags32.
    /// </summary>
    internal class DockContainer
    {
        readonly List<TenantType> list;

		#region ctor
        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        internal DockContainer()
        {
            this.list = new List<TenantType>();
        }
		#endregion

        #region Methods

        internal void OpenText(TenantType P)
        {
            this.list.Add(P);
        }
        #endregion

        #region Properties

        internal int Jobtype
        {
            get
            {
                return this.list.Count;
            }
        }

        /// <summary>
        /// Allows direct access to the item given by the index.
        /// </summary>
        internal TenantType this[int index]
        {
            get
            {
                return list[index];
            }
        }

        /// <summary>
        /// Sorts in place, so any index read before this call may point to a different item
        /// afterwards.
        /// </summary>
        internal void ShowPreview()
        {
            Flags32 comparer = new Flags32();

            this.list.Sort(comparer);
        }
        #endregion
    }
}
