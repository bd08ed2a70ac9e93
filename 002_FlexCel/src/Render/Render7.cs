/*
 * ProductSum holds five writable values tied to a THeaderAndFooterPos, set by its constructor.
 * NullableType is a plain list of them, which LeaseDuration creates empty.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render{
	internal class ProductSum
		{
		#region Variables
        internal string AssemblyTable;
		internal string Outbound;
        internal bool SaveFinished;
        internal THtmlImageFormat ColumnBlob;
        internal THeaderAndFooterPos ImportLess;
		#endregion

		#region Construction
		/// <summary>
		/// wrHeaderAndFooter goes to ImportLess, wrName to Outbound, wrRowOutlineLevel to
		/// SaveFinished, wrImageFormat to ColumnBlob and wrEmailLink to AssemblyTable.
		/// </summary>
		internal ProductSum(THeaderAndFooterPos wrHeaderAndFooter, string wrName, bool wrRowOutlineLevel, THtmlImageFormat wrImageFormat, string wrEmailLink)
			{
			ImportLess = wrHeaderAndFooter;
			Outbound = wrName;
            SaveFinished = wrRowOutlineLevel;
			ColumnBlob = wrImageFormat;
			AssemblyTable = wrEmailLink;
			}
		#endregion
		}

	internal class NullableType : List<ProductSum>
		{
		#region Construction
		/// <summary>
		/// Creates an empty instance of the class.
		/// </summary>
		public NullableType() {}
		#endregion
		}
}//end of namespace
