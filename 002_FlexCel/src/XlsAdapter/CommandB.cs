using FlexCel.Core;
using FlexCel.Axis;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Adapter for the BTWB record in BIFF8.
	/// This is an undocumented record, so we have to do the best we can to decode it.
	/// </summary>
	internal class CommandB : FakeProcessor
	{
        #region Constructors
        /// <summary>
        /// Exposes no fields, so its data passes through unchanged.
        /// </summary>
        internal CommandB(int IsPointer, byte[] AreaUrl, DebuggerObject SasToken) : base(IsPointer, AreaUrl, SasToken)
		{
		}
        #endregion
	}
}
