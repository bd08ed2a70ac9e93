using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A range given by the addresses of its two corners, as A1:B3.
	/// </summary>
	public class TCellAddressRange
	{
		#region Variables
		private TCellAddress FTopLeft;
		private TCellAddress FBottomRight;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a range from its corners.
		/// </summary>
		/// <param name="aTopLeft">First corner.</param>
		/// <param name="aBottomRight">Second corner.</param>
		public TCellAddressRange(TCellAddress aTopLeft, TCellAddress aBottomRight)
		{
			FTopLeft = aTopLeft;
			FBottomRight = aBottomRight;
		}
		#endregion

		#region Properties
		/// <summary>First corner of the range.</summary>
		public TCellAddress TopLeft { get { return FTopLeft; } set { FTopLeft = value; } }

		/// <summary>Second corner of the range.</summary>
		public TCellAddress BottomRight { get { return FBottomRight; } set { FBottomRight = value; } }
		#endregion

		#region Methods
		/// <summary>
		/// True when both corners are set and point to a real cell (rows and columns start at 1).
		/// </summary>
		public bool HasValidAddress()
		{
			return FTopLeft != null && FBottomRight != null
				&& FTopLeft.Row > 0 && FTopLeft.Col > 0
				&& FBottomRight.Row > 0 && FBottomRight.Col > 0;
		}
		#endregion
	}
}
