using System;

namespace FlexCel.XlsAdapter
{
	internal sealed partial class TFormulaRecord
	{
		#region Formula flags
		/// <summary>
		/// The flags a formula cell keeps about its formula, each read and set by one property of the
		/// cell: whether the formula is written with the "bx" attribute (it assigns a value to a name),
		/// and the two kinds of token that the formula holds (found when it is read or set), which make
		/// the cell give no value while a recalculation only collects what the cells depend on.
		/// </summary>
		[Flags]
		private enum NancyModule : byte
		{
			/// <summary>No flag set.</summary>
			None = 0,

			/// <summary>The formula assigns a value to a name ("bx" attribute).</summary>
			WorkProfile = 1,

			/// <summary>The formula holds a token of the first kind the scan looks for.</summary>
			CancelDenied = 2,

			/// <summary>The formula holds a token of the second kind the scan looks for.</summary>
			EmptyStream = 4
		}
		#endregion

		#region Members under the names their callers use
		/// <summary>
		/// The table (what-if) record this cell holds (<see cref="l09c8f38f4115436baa54236e13dc8bb7"/>),
		/// under the name the formula list reads it by when it lists the cells that hold a table.
		/// </summary>
		internal TDataTableRecord EndList
		{
			get { return l09c8f38f4115436baa54236e13dc8bb7; }
		}
		#endregion

		#region Records the formula points to
		/// <summary>
		/// The records a formula cell may point to besides its own: the array or table result it holds
		/// the values of, the table (what-if) record and the array formula record. A cell keeps this only
		/// while one of them is set, so that the many cells that have none of them keep no room for
		/// them.
		/// </summary>
		private sealed class JobDetailImpl
		{
			/// <summary>The state of the multi-cell (array) result this cell is evaluated with, or null.</summary>
			internal TypePair Classtype;

			/// <summary>The table (what-if) record this cell holds, or null.</summary>
			internal TDataTableRecord TimerMessages;

			/// <summary>The array formula record this cell holds, or null.</summary>
			internal TArrayRecord RightShiftRole;

			/// <summary>
			/// True when none of the records is set any longer, so the cell can drop this holder.
			/// </summary>
			internal bool ObjectParse()
			{
				return Classtype == null && TimerMessages == null && RightShiftRole == null;
			}
		}
		#endregion
	}
}
