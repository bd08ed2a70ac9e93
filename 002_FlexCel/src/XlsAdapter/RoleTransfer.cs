/*
 * Struct of an expression, an optional flag and shape properties, copied by EnumValueName.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct RoleTransfer
	{
		internal DefExpr SearchFor;
		internal bool? XmlData2;
        internal TObjectProperties TcpPortDescr;


        /// <summary>
        /// SearchFor must be non-null, since UpdateJobData is called on it unconditionally.
        /// </summary>
        internal RoleTransfer EnumValueName()
		{
            // TcpPortDescr is cloned into the copy when present.
            return new RoleTransfer { SearchFor = SearchFor.UpdateJobData(), XmlData2 = XmlData2, TcpPortDescr = TcpPortDescr != null ? (TObjectProperties)TcpPortDescr.Clone() : null };
        }
	}
}
