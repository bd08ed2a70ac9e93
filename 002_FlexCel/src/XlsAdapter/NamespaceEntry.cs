/*
 * Gives three int properties over the base record's data. Each one reads through GetTextArea and
 * writes through GetFileSet at a fixed position.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    internal class NamespaceEntry: PersonWrapper
	{
		#region Constructors
        internal NamespaceEntry(int RangeStop, byte[] RawContent, LayoutParser IterationCount)
            : base(RangeStop, RawContent, IterationCount)
        { }

		#endregion

		#region Procedures
		#endregion

		#region Properties

        /// <summary>
        /// The positions used are 0, 2 and 4, so a write through one property leaves the other two
        /// unchanged.
        /// </summary>
        internal int ReadRole
        {
            get { return GetTextArea(0); }
            set { GetFileSet(0, value); }
        }

        internal int WatermarkText
        {
            get { return GetTextArea(2); }
            set { GetFileSet(2, value); }
        }

        internal int Tooltip
        {
            get { return GetTextArea(4); }
            set { GetFileSet(4, value); }
        }

		#endregion
	}
}
